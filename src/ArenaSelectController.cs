using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arena picker: one thumb per unlocked arena, with the current one shown in the arena view.
/// Next and previous move through the thumbs unless PreventSelect is set.
/// </summary>
public class ArenaSelectController : MonoBehaviour
{
    /// <summary>
    /// One arena in the picker.
    /// </summary>
    public class ArenaThumb
    {
        public ArenaDesc Description;

        public ArenaThumb(ArenaDesc description)
        {
            Description = description;
        }
    }

    public Button ConfirmButton;

    private List<ArenaThumb> mThumbs = new List<ArenaThumb>();
    private int mCurrentIndex;
    private bool mPreventSelect;

    public ArenaThumb CurrArenaThumb
    {
        get { return mThumbs.Count > 0 ? mThumbs[mCurrentIndex] : null; }
    }

    public bool PreventSelect
    {
        set { mPreventSelect = value; }
    }

    /// <summary>
    /// Builds the thumbs from the unlocked arenas, starting on the arena now current.
    /// </summary>
    public void Init()
    {
        mThumbs.Clear();
        mCurrentIndex = 0;
        int currentArenaId = ArenaManager.Instance.GetCurrentArenaId();
        foreach (ArenaDesc desc in ArenaManager.Instance.GetArenaDescs())
        {
            if (!PlayerSaveDataManager.Instance.IsArenaUnlocked(desc.Id))
            {
                continue;
            }
            if (desc.Id == currentArenaId)
            {
                mCurrentIndex = mThumbs.Count;
            }
            mThumbs.Add(new ArenaThumb(desc));
        }
    }

    /// <summary>
    /// Makes the arena of the current thumb the one shown, with the fly-by camera around it.
    /// </summary>
    public void UpdateArenaCamera()
    {
        if (CurrArenaThumb == null)
        {
            return;
        }
        ArenaManager.Instance.SetCurrentArena(CurrArenaThumb.Description.Id);
        ArenaManager.Instance.ShowArena(true);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(-0.02f, 30, 20), new Vector3(-0.02f, 30, 20));
    }

    public void OnNextClick()
    {
        Select(mCurrentIndex + 1);
    }

    public void OnPreviousClick()
    {
        Select(mCurrentIndex - 1);
    }

    private void Select(int index)
    {
        if (mPreventSelect || mThumbs.Count == 0)
        {
            return;
        }
        mCurrentIndex = (index + mThumbs.Count) % mThumbs.Count;
        UpdateArenaCamera();
    }
}
