using UnityEngine;

/// <summary>
/// Lights the blade room in the colour of the blade on show: on every blade change it gives the
/// locker environment (BeyLockerEnvironmentController) the layer's UI colour. Update keeps the
/// shown blade at the environment's centre.
/// </summary>
public class BladeRoomEnvironmentController
{
    private Transform mEnvironment;
    private Transform mBlade;
    private BeyLockerEnvironmentController mLocker;
    private BladeLayer mLitTop;

    public BladeRoomEnvironmentController(Transform environment, Transform blade)
    {
        mEnvironment = environment;
        mBlade = blade;
        mLocker = environment.GetComponentInChildren<BeyLockerEnvironmentController>();
        if (mLocker != null)
        {
            mLocker.Init();
        }

        BladeRoomModel.Instance.AddEventListener("bladeChange", OnBladeChange);
    }

    /// <summary>
    /// Keeps the blade at the centre of the environment.
    /// </summary>
    public void Update()
    {
        mBlade.position = mEnvironment.position;
    }

    public void Exit()
    {
        BladeRoomModel.Instance.RemoveEventListener("bladeChange", OnBladeChange);
        mLitTop = null;
    }

    /// <summary>
    /// Only a new layer changes the light; Color.black means no contest colour.
    /// </summary>
    private void OnBladeChange()
    {
        BladeLayer top = BladeRoomModel.Instance.CurrentBlade.top;
        if (top == null || top == mLitTop)
        {
            return;
        }

        mLitTop = top;
        if (mLocker != null)
        {
            mLocker.SetColor(top.UIColor1, Color.black);
        }
    }
}
