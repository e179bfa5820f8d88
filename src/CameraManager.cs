using UnityEngine;

/// <summary>
/// Holds the active game camera (a BaseCamera worked out as values each step) and puts the scene's
/// main camera, when there is one, where it says, interpolated between steps. While Locked, the
/// camera cannot be replaced or killed.
/// </summary>
public class CameraManager
{
    private static CameraManager s_Instance;

    private BaseCamera mActiveCamera;
    private Camera mCamera;
    private Vector3 mPosition = new Vector3(0, 9, -12);
    private Vector3 mLookAt = Vector3.zero;
    private Vector3 mPrevPosition;
    private Vector3 mPrevLookAt;

    public static CameraManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CameraManager();
            }

            return s_Instance;
        }
    }

    public bool Locked { get; set; }

    public void Initialize()
    {
        mCamera = Camera.main;
        mActiveCamera = null;
        mPrevPosition = mPosition;
        mPrevLookAt = mLookAt;
    }

    public void SetCamera(BaseCamera.CameraType type, Transform target, Transform target2, float smoothTime, Vector3 params1, Vector3 params2)
    {
        if (Locked)
        {
            return;
        }

        if (type == BaseCamera.CameraType.FLYBY)
        {
            mActiveCamera = new FlyByCamera(target, smoothTime, params1, params2);
        }
        else
        {
            mActiveCamera = new BaseCamera(type, target, target2, smoothTime, params1, params2);
        }

        // Placed at once, so GetCameraPosAndAtDir reads the new camera straight away.
        mActiveCamera.Update(0);
        mPosition = mActiveCamera.Position;
        mLookAt = mActiveCamera.LookAt;
        mPrevPosition = mPosition;
        mPrevLookAt = mLookAt;
    }

    /// <summary>
    /// The battle view: behind the local blade, looking at the remote one.
    /// </summary>
    public void SetToBattleDefault()
    {
        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
        if (local != null && remote != null)
        {
            SetCamera(BaseCamera.CameraType.FIRSTPERSON, local.transform, remote.transform, 0.001f, new Vector3(1.5f, 0.75f, 0f), new Vector3(7f, 3.5f, 0f));
        }
    }

    public BaseCamera GetActiveCamera()
    {
        return mActiveCamera;
    }

    /// <summary>
    /// The camera's position and the unit direction it looks in.
    /// </summary>
    public void GetCameraPosAndAtDir(ref Vector3 pos, ref Vector3 dir)
    {
        pos = mPosition;
        Vector3 at = mLookAt - mPosition;
        dir = at.sqrMagnitude > 0.000001f ? at.normalized : Vector3.forward;
    }

    /// <summary>
    /// Drops the active camera; the view stays where it was.
    /// </summary>
    public void KillCamera()
    {
        if (!Locked)
        {
            mActiveCamera = null;
        }
    }

    public void SetUILighting(bool uiLighting)
    {
    }

    public void StartUpdate()
    {
        mPrevPosition = mPosition;
        mPrevLookAt = mLookAt;
    }

    public void Update(float dTime)
    {
        if (mActiveCamera != null)
        {
            mActiveCamera.Update(dTime);
            mPosition = mActiveCamera.Position;
            mLookAt = mActiveCamera.LookAt;
        }
    }

    public void SetInterpolatedPos(float t)
    {
        if (mCamera != null)
        {
            Vector3 position = mPrevPosition + (mPosition - mPrevPosition) * t;
            Vector3 lookAt = mPrevLookAt + (mLookAt - mPrevLookAt) * t;
            mCamera.transform.position = position;
            if ((lookAt - position).sqrMagnitude > 0.000001f)
            {
                Quaternion rotation = new Quaternion();
                rotation.SetLookRotation(lookAt - position);
                mCamera.transform.rotation = rotation;
            }
        }
    }
}
