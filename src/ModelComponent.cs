using UnityEngine;

/// <summary>
/// A blade's model: the layer, disk and driver objects stacked on a spinning holder under the
/// blade's wobble transform. It gives the blade's contact radius and height, turns the parts with
/// the spin, and throws them apart on a burst.
/// </summary>
public class ModelComponent
{
    /// <summary>
    /// Contact radius of every blade, in arena units.
    /// </summary>
    private const float k_Radius = 0.6f;
    private const float k_DegreesPerSpin = 3600.0f;
    private const float k_BurstSpeed = 1.5f;

    private BeyBlade mBlade;
    private Transform mSpinTransform;
    private Vector3 mTopPosition;
    private Vector3 mMiddlePosition;
    private Vector3 mBottomPosition;
    private float mSpinAngle;

    public ModelComponent(BeyBlade blade)
    {
        mBlade = blade;
    }

    public BladeLayer Top { get; private set; }
    public BladeDisk Middle { get; private set; }
    public BladeDriver Bottom { get; private set; }

    public float Radius
    {
        get { return k_Radius; }
    }

    /// <summary>
    /// Height of the stacked parts above the floor.
    /// </summary>
    public float Height { get; private set; }

    /// <summary>
    /// Positions that stack the parts on one another from y = 0 up: driver, then disk, then layer,
    /// each with its scaled bottom bound on the previous part's top bound.
    /// </summary>
    public static void GetPositions(Transform top, Transform middle, Transform bottom, ref Vector3 topPosition, ref Vector3 middlePosition, ref Vector3 bottomPosition)
    {
        BladePart topPart = top.GetComponent<BladePart>();
        BladePart middlePart = middle.GetComponent<BladePart>();
        BladePart bottomPart = bottom.GetComponent<BladePart>();

        float pos = 0;
        bottomPosition = new Vector3(0, pos - bottomPart.BottomBound * bottom.localScale.y, 0);
        pos += (bottomPart.TopBound - bottomPart.BottomBound) * bottom.localScale.y;

        middlePosition = new Vector3(0, pos - middlePart.BottomBound * middle.localScale.y, 0);
        pos += (middlePart.TopBound - middlePart.BottomBound) * middle.localScale.y;

        topPosition = new Vector3(0, pos - topPart.BottomBound * top.localScale.y, 0);
    }

    /// <summary>
    /// Makes the three part objects of the description, with its levels, and stacks them.
    /// </summary>
    public void Build(BladeDescription description)
    {
        mSpinTransform = new GameObject("Spin").transform;
        mSpinTransform.SetParent(mBlade.WobbleTiltTransform, false);

        Top = BladeManager.Instance.GetBladeTopObj(description.Top).GetComponent<BladeLayer>();
        Middle = BladeManager.Instance.GetBladeMiddleObj(description.Middle).GetComponent<BladeDisk>();
        Bottom = BladeManager.Instance.GetBladeBottomObj(description.Bottom).GetComponent<BladeDriver>();
        Top.Level = description.TopLevel;
        Middle.Level = description.MiddleLevel;
        Bottom.Level = description.BottomLevel;

        GetPositions(Top.transform, Middle.transform, Bottom.transform, ref mTopPosition, ref mMiddlePosition, ref mBottomPosition);
        Height = mTopPosition.y + Top.TopBound * Top.transform.localScale.y;

        PlacePart(Top.transform, mTopPosition);
        PlacePart(Middle.transform, mMiddlePosition);
        PlacePart(Bottom.transform, mBottomPosition);
    }

    /// <summary>
    /// Puts the parts back together after a burst.
    /// </summary>
    public void Reset()
    {
        Top.transform.localPosition = mTopPosition;
        Middle.transform.localPosition = mMiddlePosition;
        Bottom.transform.localPosition = mBottomPosition;
        mSpinAngle = 0;
        mSpinTransform.localRotation = Quaternion.identity;
    }

    public void UpdateSpin(float dTime, float spin)
    {
        mSpinAngle = (mSpinAngle + spin * GameTuningValues.Instance.BladeSpinSpeedMultiplier * k_DegreesPerSpin * dTime) % 360.0f;
        Quaternion rotation = new Quaternion();
        rotation.eulerAngles = new Vector3(0, mSpinAngle, 0);
        mSpinTransform.localRotation = rotation;
    }

    /// <summary>
    /// After a burst the layer flies up and the disk out; otherwise the parts stay together.
    /// </summary>
    public void UpdateDying(float dTime, bool burst)
    {
        if (burst)
        {
            Top.transform.localPosition += new Vector3(0, k_BurstSpeed, k_BurstSpeed) * dTime;
            Middle.transform.localPosition += new Vector3(k_BurstSpeed, 0, 0) * dTime;
        }
    }

    private void PlacePart(Transform part, Vector3 position)
    {
        Utility.SetLayer(part, mBlade.gameObject.layer);
        part.SetParent(mSpinTransform, false);
        part.localPosition = position;
        part.gameObject.SetActive(true);
    }
}
