// Stands in for the Unity engine's RectTransformUtility: screen points into a RectTransform's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point through the camera (straight into the screen when the camera is null, as
        /// for an overlay canvas) onto the rect's plane and gives the hit in the rect's local space. False
        /// (and zero) when the ray misses the plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(0f, 0f);
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, 0f) + new Vector3(0f, 0f, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Quaternion rotation = rect.rotation;
            Vector3 normal = rotation * Vector3.forward;
            Vector3 origin = rect.position;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float distance = Vector3.Dot(origin - ray.origin, normal) / denom;
            if (distance < 0f) return false;
            Vector3 hit = ray.origin + ray.direction * distance;
            Quaternion inverse = new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
            Vector3 local = inverse * (hit - origin);
            Vector3 scale = rect.LossyScale;
            localPoint = new Vector2(scale.x == 0f ? 0f : local.x / scale.x, scale.y == 0f ? 0f : local.y / scale.y);
            return true;
        }
    }
}
