using System;
using UnityEngine;

/// <summary>
/// The 3D blade of the blade room. It shows the parts of one saved blade slot, cycles through the
/// slots, separates the blade so the disc and driver can be swapped and recoloured, and fuses it
/// again: a fuse after SaveCurrentBlade keeps the new parts in the slot, any other fuse puts the
/// slot's saved parts back.
/// </summary>
public class ChooseBlade : MonoBehaviour
{
    /// <summary>
    /// Vertical gap, in part units, between the parts of a separated blade.
    /// </summary>
    public const float kSeparation = 0.6f;

    /// <summary>
    /// Seconds an animated fuse or separation takes.
    /// </summary>
    public const float kMoveDuration = 0.35f;

    /// <summary>
    /// Degrees per second the blade turns on its stand.
    /// </summary>
    public const float kSpinSpeed = 20f;

    public Transform environtmentTransform;
    public Transform bladeTransform;

    private int mSlotIndex = -1;

    private BladeLayer mTop;
    private BladeDisk mMiddle;
    private BladeDriver mBottom;

    private Vector3 mTopPos;
    private Vector3 mMiddlePos;
    private Vector3 mBottomPos;

    private bool mFused = true;
    private bool mSavedDuringFuse;
    private BasicTween mSeparationTween;
    private float mSeparation;

    /// <summary>
    /// Builds the room's transforms when the scene did not provide them and shows the given slot
    /// (or the first one when the index is out of range).
    /// </summary>
    public void Init(int slotIndex)
    {
        if (environtmentTransform == null)
        {
            environtmentTransform = new GameObject("Environment").transform;
            environtmentTransform.SetParent(transform, false);
        }

        if (bladeTransform == null)
        {
            bladeTransform = new GameObject("Blade").transform;
            bladeTransform.SetParent(transform, false);
        }

        int count = PlayerSaveDataManager.Instance.mBladeSlots.Count;
        mSlotIndex = (slotIndex >= 0 && slotIndex < count) ? slotIndex : (count > 0 ? 0 : -1);
        mFused = true;
        mSeparation = 0f;
        ShowSlot();
    }

    public int GetCurrentSlot()
    {
        return mSlotIndex;
    }

    public bool IsFused()
    {
        return mFused;
    }

    public BladeLayer GetCurrentTop()
    {
        return mTop;
    }

    public BladeDisk GetCurrentMiddle()
    {
        return mMiddle;
    }

    public BladeDriver GetCurrentBottom()
    {
        return mBottom;
    }

    /// <summary>
    /// The shown parts with their current variants, at the player's saved level of each part.
    /// </summary>
    public BladeDescription CurrentBlade()
    {
        BladePartId top = mTop.GetBladePartId();
        BladePartId middle = mMiddle.GetBladePartId();
        BladePartId bottom = mBottom.GetBladePartId();
        BladeDescription description = new BladeDescription(top, middle, bottom,
            PlayerSaveDataManager.Instance.GetBladeTopLevel(top.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middle.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottom.ObjectName));

        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(mSlotIndex);
        if (slot != null && slot.mConfigurationIds.Count > 0)
        {
            description.Id = slot.mConfigurationIds[0];
        }

        return description;
    }

    /// <summary>
    /// Fills stats in place from the shown parts, each at its saved level.
    /// </summary>
    public void GetCurrentStats(BladeManager.BladeStats stats)
    {
        stats.SetStats(mTop, mMiddle, mBottom);
    }

    public void NextBlade()
    {
        ChangeSlot(1);
    }

    public void PrevBlade()
    {
        ChangeSlot(-1);
    }

    /// <summary>
    /// Disc choices keep the rip-fire kind of the current disc, so the driver still fits. A fused
    /// layer has no separate disc to change.
    /// </summary>
    public void NextMiddle()
    {
        if (mTop == null || mTop.FusedLayer)
        {
            return;
        }
        SetMiddle(BladeManager.Instance.GetNextMiddle(mMiddle.GetBladePartId(), false, mMiddle.RipFire));
    }

    public void PrevMiddle()
    {
        if (mTop == null || mTop.FusedLayer)
        {
            return;
        }
        SetMiddle(BladeManager.Instance.GetPrevMiddle(mMiddle.GetBladePartId(), false, mMiddle.RipFire));
    }

    public void NextBottom()
    {
        if (mBottom == null)
        {
            return;
        }
        SetBottom(BladeManager.Instance.GetNextBottom(mBottom.GetBladePartId(), false));
    }

    public void PrevBottom()
    {
        if (mBottom == null)
        {
            return;
        }
        SetBottom(BladeManager.Instance.GetPrevBottom(mBottom.GetBladePartId(), false));
    }

    /// <summary>
    /// Moves the parts apart for modifying.
    /// </summary>
    public void SeparateBlade()
    {
        mFused = false;
        mSeparationTween = new BasicTween(mSeparation, kSeparation, kMoveDuration, Ease.ExpoEaseOut);
    }

    /// <summary>
    /// onStarted runs first (the blade room saves there when asked to). If the slot was not saved
    /// during it, the slot's saved parts replace the modified ones. The parts then move together,
    /// at once when immediate.
    /// </summary>
    public void FuseBlade(bool immediate, Action onStarted)
    {
        mFused = true;
        mSavedDuringFuse = false;

        if (onStarted != null)
        {
            onStarted();
        }

        if (!mSavedDuringFuse && !ShowsSlot())
        {
            ShowSlot();
            BladeRoomModel.Instance.ChangeBlade();
        }

        if (immediate)
        {
            mSeparationTween = null;
            mSeparation = 0f;
            PlaceParts();
        }
        else
        {
            mSeparationTween = new BasicTween(mSeparation, 0f, kMoveDuration, Ease.ExpoEaseOut);
        }
    }

    /// <summary>
    /// Writes the shown parts and variants to the slot, saves, and refreshes the slot's thumbnails.
    /// </summary>
    public void SaveCurrentBlade()
    {
        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(mSlotIndex);
        if (slot == null)
        {
            return;
        }

        slot.mTop = mTop.GetBladePartId();
        slot.mMiddle = mMiddle.GetBladePartId();
        slot.mBottom = mBottom.GetBladePartId();
        mSavedDuringFuse = true;

        PlayerSaveDataManager.Instance.SavePlayerData(false);
        BladeThumbManager.Instance.UpdateSlotThumb(slot, false);
        BladeThumbManager.Instance.UpdateSlotThumb(slot, true);
    }

    private void Update()
    {
        if (mSeparationTween != null)
        {
            mSeparation = mSeparationTween.Update();
            if (mSeparationTween.IsComplete)
            {
                mSeparation = mSeparationTween.to;
                mSeparationTween = null;
            }
            PlaceParts();
        }

        if (bladeTransform != null)
        {
            bladeTransform.Rotate(0f, kSpinSpeed * Time.deltaTime, 0f);
        }
    }

    /// <summary>
    /// Steps through the slots with wraparound. The shown slot becomes the current blade.
    /// </summary>
    private void ChangeSlot(int step)
    {
        int count = PlayerSaveDataManager.Instance.mBladeSlots.Count;
        if (count == 0)
        {
            return;
        }

        mSlotIndex = (mSlotIndex + step + count) % count;
        ShowSlot();
    }

    /// <summary>
    /// True when the shown parts and variants are the slot's saved ones.
    /// </summary>
    private bool ShowsSlot()
    {
        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(mSlotIndex);
        if (slot == null || mTop == null)
        {
            return true;
        }

        return slot.mTop == mTop.GetBladePartId() && slot.mMiddle == mMiddle.GetBladePartId() && slot.mBottom == mBottom.GetBladePartId();
    }

    /// <summary>
    /// Replaces the shown parts with the slot's saved parts.
    /// </summary>
    private void ShowSlot()
    {
        ClearParts();

        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(mSlotIndex);
        if (slot == null)
        {
            return;
        }

        PlayerSaveDataManager.Instance.CurrentBlade = mSlotIndex;

        mTop = BladeManager.Instance.GetBladeTopObj(slot.mTop).GetComponent<BladeLayer>();
        mMiddle = BladeManager.Instance.GetBladeMiddleObj(slot.mMiddle).GetComponent<BladeDisk>();
        mBottom = BladeManager.Instance.GetBladeBottomObj(slot.mBottom).GetComponent<BladeDriver>();
        AttachPart(mTop, PlayerSaveDataManager.Instance.GetBladeTopLevel(slot.mTop.ObjectName));
        AttachPart(mMiddle, PlayerSaveDataManager.Instance.GetBladeMiddleLevel(slot.mMiddle.ObjectName));
        AttachPart(mBottom, PlayerSaveDataManager.Instance.GetBladeBottomLevel(slot.mBottom.ObjectName));
        StackParts();
    }

    private void SetMiddle(BladePartId id)
    {
        if (id == mMiddle.GetBladePartId())
        {
            return;
        }

        Destroy(mMiddle.gameObject);
        mMiddle = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
        AttachPart(mMiddle, PlayerSaveDataManager.Instance.GetBladeMiddleLevel(id.ObjectName));
        StackParts();
    }

    private void SetBottom(BladePartId id)
    {
        if (id == mBottom.GetBladePartId())
        {
            return;
        }

        Destroy(mBottom.gameObject);
        mBottom = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();
        AttachPart(mBottom, PlayerSaveDataManager.Instance.GetBladeBottomLevel(id.ObjectName));
        StackParts();
    }

    private void AttachPart(BladePart part, int level)
    {
        part.Level = level;
        part.transform.SetParent(bladeTransform, false);
        part.transform.localScale = Vector3.one;
        Utility.SetLayer(part.transform, gameObject.layer);
    }

    /// <summary>
    /// Works out where the fused parts sit, one on another, then places them.
    /// </summary>
    private void StackParts()
    {
        mTopPos = Vector3.zero;
        mMiddlePos = Vector3.zero;
        mBottomPos = Vector3.zero;
        ModelComponent.GetPositions(mTop.transform, mMiddle.transform, mBottom.transform, ref mTopPos, ref mMiddlePos, ref mBottomPos);
        PlaceParts();
    }

    /// <summary>
    /// The separation lifts the layer and lowers the driver, leaving the disc in place.
    /// </summary>
    private void PlaceParts()
    {
        if (mTop == null)
        {
            return;
        }

        mTop.transform.localPosition = mTopPos + Vector3.up * mSeparation;
        mMiddle.transform.localPosition = mMiddlePos;
        mBottom.transform.localPosition = mBottomPos + Vector3.down * mSeparation;
    }

    private void ClearParts()
    {
        if (mTop != null)
        {
            Destroy(mTop.gameObject);
        }
        if (mMiddle != null)
        {
            Destroy(mMiddle.gameObject);
        }
        if (mBottom != null)
        {
            Destroy(mBottom.gameObject);
        }

        mTop = null;
        mMiddle = null;
        mBottom = null;
    }

    private void OnDestroy()
    {
        ClearParts();
    }
}
