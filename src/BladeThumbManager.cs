using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a thumbnail texture for each blade slot, one set for digital blades and one for
/// remote-control blades. A thumbnail is named after the slot's three parts and is remade when the
/// slot's parts change. Nothing is drawn into it here.
/// </summary>
public class BladeThumbManager
{
    public const int kThumbSize = 128;

    private static BladeThumbManager s_Instance;

    private Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D> mThumbs = new Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D>();
    private Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D> mRCThumbs = new Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D>();

    public BladeThumbManager()
    {
    }

    public static BladeThumbManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeThumbManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Remakes the slot's thumbnail. A null slot (no slot was changed) is ignored.
    /// </summary>
    public void UpdateSlotThumb(PlayerSaveDataManager.BladeSlot slot, bool rc)
    {
        if (slot == null)
        {
            return;
        }

        GetThumbs(rc)[slot] = MakeThumb(slot);
    }

    /// <summary>
    /// Makes sure every slot has a thumbnail that matches its current parts.
    /// </summary>
    public void SyncSlotThumbs(bool rc)
    {
        Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D> thumbs = GetThumbs(rc);
        foreach (PlayerSaveDataManager.BladeSlot slot in PlayerSaveDataManager.Instance.mBladeSlots)
        {
            Texture2D thumb;
            if (!thumbs.TryGetValue(slot, out thumb) || thumb.name != GetThumbName(slot))
            {
                thumbs[slot] = MakeThumb(slot);
            }
        }
    }

    public Texture2D LoadSlotThumb(PlayerSaveDataManager.BladeSlot slot, bool rc)
    {
        Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D> thumbs = GetThumbs(rc);
        Texture2D thumb;
        if (!thumbs.TryGetValue(slot, out thumb))
        {
            thumb = MakeThumb(slot);
            thumbs[slot] = thumb;
        }
        return thumb;
    }

    private Dictionary<PlayerSaveDataManager.BladeSlot, Texture2D> GetThumbs(bool rc)
    {
        return rc ? mRCThumbs : mThumbs;
    }

    private Texture2D MakeThumb(PlayerSaveDataManager.BladeSlot slot)
    {
        Texture2D thumb = new Texture2D(kThumbSize, kThumbSize);
        thumb.name = GetThumbName(slot);
        return thumb;
    }

    private static string GetThumbName(PlayerSaveDataManager.BladeSlot slot)
    {
        return slot.mTop.ObjectName + "_" + slot.mTop.VariantId + "_" +
               slot.mMiddle.ObjectName + "_" + slot.mMiddle.VariantId + "_" +
               slot.mBottom.ObjectName + "_" + slot.mBottom.VariantId;
    }
}
