/*
 * Runs a single tween over a value whose whole part counts the levels gained and whose fraction is
 * the progress within the current level. Update splits that value back into a level and a fill
 * each frame, and when the tween finishes it shows the manager's real values. Init should come
 * before AddPoints so the meter starts out showing the current state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Beymaster level meter on the match summary. AddPoints credits the points to BeymasterManager
/// and fills the meter from the old progress to the new (through each level gained), then raises
/// OnComplete.
/// </summary>
public class MatchResultsBeymasterMeter : MonoBehaviour
{
    private const float k_FillTime = 1.0f;

    public Image fill;
    public Text levelText;
    public Text levelNameText;

    public event System.Action OnComplete;

    private BasicTween mTween;
    /// <summary>
    /// The level before the points were added. Update adds the whole part of the tween value to it
    /// to find the level on display.
    /// </summary>
    private int mStartLevel;

    public void Init()
    {
        mTween = null;
        ShowLevel(BeymasterManager.Instance.Level, BeymasterManager.Instance.GetLevelProgress());
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Kill()
    {
        // Dropping the tween stops the fill where it is, and OnComplete is not raised.
        mTween = null;
    }

    public void AddPoints(int points)
    {
        mStartLevel = BeymasterManager.Instance.Level;
        float from = BeymasterManager.Instance.GetLevelProgress();
        BeymasterManager.Instance.AddPoints(points);
        // Example: start at level 3 with progress 0.6, then the points lift the player to level 5
        // with progress 0.25, so to = 5 - 3 + 0.25 = 2.25. At a tween value of 1.4, Update shows
        // level 4 filled to 0.4.
        float to = BeymasterManager.Instance.Level - mStartLevel + BeymasterManager.Instance.GetLevelProgress();
        mTween = new BasicTween(from, to, k_FillTime, Ease.QuadEaseOut);
    }

    void Update()
    {
        if (mTween == null)
        {
            return;
        }

        float value = mTween.Update();
        int levels = Mathf.FloorToInt(value);
        ShowLevel(mStartLevel + levels, value - levels);
        if (mTween.IsComplete)
        {
            mTween = null;
            // Redrawing from the manager makes the final frame match its stored level and progress
            // exactly, whatever the last tween value was.
            ShowLevel(BeymasterManager.Instance.Level, BeymasterManager.Instance.GetLevelProgress());
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }

    private void ShowLevel(int level, float progress)
    {
        levelText.text = level.ToString();
        levelNameText.text = BeymasterManager.Instance.GetBladerLevelName();
        fill.fillAmount = progress;
    }
}
