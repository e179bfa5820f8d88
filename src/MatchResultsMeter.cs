using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One part's XP meter on the match summary: shows the part, its level and how far it is into the
/// level, and fills from the XP before the match to the XP after it, one level at a time. It dispatches
/// "open" once its opening delay has passed, "levelUp" when the fill reaches the next level (it then
/// waits for BuildMeterTween and FillMeter(false)) and "complete" once the fill ends.
/// </summary>
public class MatchResultsMeter : MonoBehaviour
{
    private const float k_FillTime = 1.0f;

    public Image fill;
    public Text nameText;
    public Text levelText;
    public Text xpText;

    public EventDispatcher dispatch = new EventDispatcher();
    public bool complete;

    private float mStartExp;
    private float mEndExp;
    private float mShownExp;
    private int mLevel;
    private BladePart mPart;
    private float mOpenDelay;
    private bool mOpening;
    private bool mFilling;
    private BasicTween mTween;

    /// <summary>
    /// The part, whose Level is raised at each level the fill reaches.
    /// </summary>
    public BladePart BladePart
    {
        get { return mPart; }
    }

    /// <summary>
    /// True while the meter waits at a level it reached.
    /// </summary>
    public bool AtLevelUp { get; private set; }

    /// <summary>
    /// exp is the part's XP now, which already holds the gain.
    /// </summary>
    public void Init(BladePart part, int gain, int exp)
    {
        mEndExp = exp;
        mStartExp = Mathf.Max(0, exp - gain);
        mShownExp = mStartExp;
        mLevel = PlayerSaveDataManager.GetLevelFromExpPoints((int)mStartExp);
        mPart = part;
        AtLevelUp = false;
        mTween = null;
        mFilling = false;
        mOpening = false;
        complete = false;

        nameText.text = part.PartName.ToUpper();
        xpText.text = "+" + gain.ToString("#,##0");
        ShowExp(mShownExp);
    }

    public void Open(float delay)
    {
        gameObject.SetActive(true);
        mOpenDelay = delay;
        mOpening = true;
    }

    /// <summary>
    /// Fills from where the meter shows now to the XP after the match or to the next level's
    /// threshold, whichever comes first.
    /// </summary>
    public void BuildMeterTween()
    {
        float to = mEndExp;
        if (mLevel < PlayerSaveDataManager.GetLevelFromExpPoints(int.MaxValue))
        {
            to = Mathf.Min(to, PlayerSaveDataManager.GetExpAtLevel(mLevel + 1));
        }
        mTween = new BasicTween(mShownExp, to, k_FillTime, Ease.QuadEaseOut);
    }

    /// <summary>
    /// Starts filling; restart builds a fresh fill from where the meter shows now.
    /// </summary>
    public void FillMeter(bool restart)
    {
        if (restart || mTween == null)
        {
            BuildMeterTween();
        }
        mFilling = true;
        AtLevelUp = false;
    }

    void Update()
    {
        if (mOpening)
        {
            mOpenDelay -= Time.deltaTime;
            if (mOpenDelay <= 0)
            {
                mOpening = false;
                dispatch.DispatchEvent("open");
            }
        }

        if (mFilling)
        {
            mShownExp = mTween.Update();
            ShowExp(mShownExp);
            if (mTween.IsComplete)
            {
                mFilling = false;
                int level = PlayerSaveDataManager.GetLevelFromExpPoints((int)mShownExp);
                if (level > mLevel)
                {
                    mLevel = level;
                    mPart.Level = level;
                    AtLevelUp = true;
                    dispatch.DispatchEvent("levelUp");
                    return;
                }
                complete = true;
                dispatch.DispatchEvent("complete");
            }
        }
    }

    private void ShowExp(float exp)
    {
        int level = PlayerSaveDataManager.GetLevelFromExpPoints((int)exp);
        levelText.text = level.ToString();
        float levelStart = PlayerSaveDataManager.GetExpAtLevel(level);
        float levelEnd = level < PlayerSaveDataManager.kExpLevels.Length ? PlayerSaveDataManager.GetExpAtLevel(level + 1) : levelStart;
        fill.fillAmount = levelEnd > levelStart ? Mathf.Clamp01((exp - levelStart) / (levelEnd - levelStart)) : 1.0f;
    }
}
