using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One part's XP meter on the match summary: shows the part, its level and how far it is into the
/// level, and fills from the XP before the match to the XP after it. It dispatches "open" once its
/// opening delay has passed and "complete" once the fill ends.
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
    private float mOpenDelay;
    private bool mOpening;
    private bool mFilling;
    private BasicTween mTween;

    /// <summary>
    /// exp is the part's XP now, which already holds the gain.
    /// </summary>
    public void Init(BladePart part, int gain, int exp)
    {
        mEndExp = exp;
        mStartExp = Mathf.Max(0, exp - gain);
        mShownExp = mStartExp;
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

    public void BuildMeterTween()
    {
        mTween = new BasicTween(mShownExp, mEndExp, k_FillTime, Ease.QuadEaseOut);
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
