// Stands in for the Unity engine's Canvas and CanvasGroup: they keep their settings and draw nothing.
namespace UnityEngine
{
    /// <summary>The root of a UI; worldCamera is the camera it is shown through (null for a screen overlay).</summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField] Camera m_Camera;

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
    }

    /// <summary>Fades a whole UI subtree through one alpha.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }
}
