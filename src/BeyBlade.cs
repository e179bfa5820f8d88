using UnityEngine;

/// <summary>
/// One spinning top in the arena, made from the BeyBladeHolder prefab and the three part objects
/// of its description. It owns its stats and meters (Attributes), its motion on the arena floor
/// (MoveComponent) and its part models (ModelComponent), and is stepped by BladeManager.
/// </summary>
public class BeyBlade : MonoBehaviour
{
    public enum BeyBladeState
    {
        INACTIVE,
        ACTIVE,
        DYING,
        EXHIBIT
    }

    /// <summary>
    /// Slow motion while a burst plays, and how long (in step time) it lasts.
    /// </summary>
    private const float k_BurstTimeMultiplier = 0.25f;
    private const float k_BurstSlowTime = 0.5f;

    public Transform TiltTransform;
    public Transform WobbleTiltTransform;
    public GameObject CenterInFrontEmitter;

    private BeyBladeState mState = BeyBladeState.INACTIVE;
    private bool mExploding;
    private float mDyingTime;
    private TimingManager.Token mBurstToken;
    private Ability.AbilityType mBladeType;

    public int Id { get; private set; }

    public BladeLayer Top { get; private set; }
    public BladeDisk Middle { get; private set; }
    public BladeDriver Bottom { get; private set; }

    public BladeManager.BladeStats Stats { get; private set; }
    public int TopSwitch { get; private set; }
    public int MiddleSwitch { get; private set; }
    public int BottomSwitch { get; private set; }
    public Attributes Attributes { get; private set; }
    public MoveComponent MoveComponent { get; private set; }
    public ModelComponent ModelComponent { get; private set; }

    /// <summary>
    /// True from the moment the blade is out (burst or spun down) until Reset.
    /// </summary>
    public bool IsDying
    {
        get { return mState == BeyBladeState.DYING; }
    }

    /// <summary>
    /// True when the blade went out by a burst, until Reset.
    /// </summary>
    public bool IsExploding
    {
        get { return mExploding; }
    }

    public void Initialize(int id, bool isLocal, BladeDescription description)
    {
        Id = id;

        if (TiltTransform == null)
        {
            TiltTransform = new GameObject("TiltTransform").transform;
        }
        if (WobbleTiltTransform == null)
        {
            WobbleTiltTransform = new GameObject("WobbleTiltTransform").transform;
        }
        if (CenterInFrontEmitter == null)
        {
            CenterInFrontEmitter = new GameObject("CenterInFrontEmitter");
        }
        TiltTransform.SetParent(transform, false);
        WobbleTiltTransform.SetParent(TiltTransform, false);
        CenterInFrontEmitter.transform.SetParent(transform, false);

        ModelComponent = new ModelComponent(this);
        ModelComponent.Build(description);
        Top = ModelComponent.Top;
        Middle = ModelComponent.Middle;
        Bottom = ModelComponent.Bottom;
        CenterInFrontEmitter.transform.localPosition = new Vector3(0, ModelComponent.Height * 0.5f, 0);

        // The parts carry their levels, so the stats come out scaled by them.
        Stats = new BladeManager.BladeStats();
        Stats.SetStats(Top, Middle, Bottom);
        mBladeType = Stats.GetBladeType();

        Attributes = new Attributes(this);
        MoveComponent = new MoveComponent(this);
    }

    public void SetState(BeyBladeState state)
    {
        mState = state;
    }

    public BeyBladeState GetState()
    {
        return mState;
    }

    public Ability.AbilityType GetBladeType()
    {
        return mBladeType;
    }

    /// <summary>
    /// Back to a fresh, INACTIVE blade at full hit points and spin, standing at the arena's centre.
    /// </summary>
    public void Reset()
    {
        Attributes.Reset();
        MoveComponent.Reset();
        ModelComponent.Reset();
        mExploding = false;
        mDyingTime = 0;
        EndBurstSlowMotion();
        mState = BeyBladeState.INACTIVE;
    }

    public void StartUpdate()
    {
        MoveComponent.StartUpdate();
    }

    public void DoUpdate(float dTime)
    {
        switch (mState)
        {
            case BeyBladeState.ACTIVE:
                Attributes.Update(dTime);
                MoveComponent.Update(dTime);
                ModelComponent.UpdateSpin(dTime, Attributes.GetSpin());
                if (Attributes.GetHitPoints() <= 0)
                {
                    Die(true);
                }
                else if (Attributes.GetSpin() <= 0)
                {
                    Die(false);
                }
                break;
            case BeyBladeState.DYING:
                mDyingTime += dTime;
                if (mDyingTime > k_BurstSlowTime)
                {
                    EndBurstSlowMotion();
                }
                MoveComponent.UpdateDying(dTime);
                ModelComponent.UpdateDying(dTime, mExploding);
                break;
            case BeyBladeState.EXHIBIT:
                ModelComponent.UpdateSpin(dTime, 1.0f);
                break;
        }
    }

    public void EndUpdate()
    {
        if (mState == BeyBladeState.ACTIVE || mState == BeyBladeState.DYING)
        {
            MoveComponent.ApplyTransforms(1.0f);
        }
    }

    public void SetInterpolatedPos(float t)
    {
        if (mState == BeyBladeState.ACTIVE || mState == BeyBladeState.DYING)
        {
            MoveComponent.ApplyTransforms(t);
        }
    }

    /// <summary>
    /// Called by BladeManager before the object is removed.
    /// </summary>
    public void Destroy()
    {
        EndBurstSlowMotion();
        mState = BeyBladeState.INACTIVE;
    }

    /// <summary>
    /// Selects the switch of each switch-strike part (an index into its BladePartSwitch options);
    /// the stats and the blade type follow.
    /// </summary>
    public void SetSwitches(int topSwitch, int middleSwitch, int bottomSwitch)
    {
        TopSwitch = topSwitch;
        MiddleSwitch = middleSwitch;
        BottomSwitch = bottomSwitch;
        Stats.SetStats(Top, Middle, Bottom, topSwitch, middleSwitch, bottomSwitch);
        mBladeType = Stats.GetBladeType();
    }

    private void Die(bool burst)
    {
        mState = BeyBladeState.DYING;
        mExploding = burst;
        mDyingTime = 0;
        if (burst)
        {
            mBurstToken = TimingManager.Instance.ModifyTime(k_BurstTimeMultiplier, float.MaxValue);
        }
    }

    private void EndBurstSlowMotion()
    {
        if (mBurstToken != null)
        {
            mBurstToken.Dispose();
            mBurstToken = null;
        }
    }
}
