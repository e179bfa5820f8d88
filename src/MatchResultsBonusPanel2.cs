using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward panel on the match summary: the amount earned and the bonus within it, shown once its
/// opening delay has passed.
/// </summary>
public class MatchResultsBonusPanel2 : MonoBehaviour
{
    public Text valueText;
    public Text bonusText;
    public GameObject content;

    private float mOpenDelay;
    private bool mOpening;

    public void Init(int value, int bonus)
    {
        valueText.text = "+" + value.ToString("#,##0");
        bonusText.text = "+" + bonus.ToString("#,##0");
        bonusText.gameObject.SetActive(bonus > 0);
    }

    public void Open(float delay)
    {
        gameObject.SetActive(true);
        content.SetActive(false);
        mOpenDelay = delay;
        mOpening = true;
    }

    public void Close()
    {
        mOpening = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (mOpening)
        {
            mOpenDelay -= Time.deltaTime;
            if (mOpenDelay <= 0)
            {
                mOpening = false;
                content.SetActive(true);
            }
        }
    }
}
