/*
 * Keeps the header panel in step with the saved profile and Beymaster progress. Awake fills it and
 * subscribes to level-up and point events, which OnDestroy removes. The level meter runs up to
 * three tweens in Update: a fill to the current progress, a level-up fill to full, and a discharge
 * back to empty, followed by a fresh fill from zero. levelingUp stops point events from starting a
 * fill while that sequence runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPanel : MonoBehaviour
{
    public ProfileIconController ProfileIcon;

    public Text UserNameText;
    public Text CoinsText;

    public RectTransform MeterFillRect;

    public GameObject StoreButton;
    public GameObject CoinPanelContainer;
    public GameObject CoinIconFX;

	bool _storeButtonEnabled = true;

    float currLevelProgress;

    BasicTween fillTween;
    BasicTween levelUpTween;
    BasicTween dischargeTween;

    int currCoins;

    bool levelingUp = false;

    public void Awake()
    {
        // With no profile icon chosen, the panel stays unfilled and subscribes to nothing.
        if (PlayerSaveDataManager.Instance.ProfileIcon == -1) {
            return;
        }

        ProfileIcon.Init(PlayerSaveDataManager.Instance.ProfileIcon, PlayerSaveDataManager.Instance.ProfileIconColor, BeymasterManager.Instance.Level);
        UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();
        // The "#,##0" format groups thousands, so 12345 reads as 12,345.
        CoinsText.text = PlayerSaveDataManager.Instance.GetNumPoints().ToString("#,##0");
        currCoins = PlayerSaveDataManager.Instance.GetNumPoints();
        CoinIconFX.SetActive(false);
        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();

        fillTween = new BasicTween(0, currLevelProgress, 0.5f, Ease.ExpoEaseOut);

        BeymasterManager.Instance.OnBeymasterLevelUp += OnLevelUp;
        BeymasterManager.Instance.OnCollectBeymasterPoints += OnCollectBeymasterPoints;
    }

    public void UpdateName()
    {
        UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();
    }


    public void OnDestroy()
    {
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnLevelUp;
        BeymasterManager.Instance.OnCollectBeymasterPoints -= OnCollectBeymasterPoints;
    }

	public void OnStoreButtonClick() {
		GameStateManager.Instance.GetCurrentState ().NextState (BaseState.StateType.STORE, -1);
	}

	public bool StoreButtonEnabled
	{
		get {
			return _storeButtonEnabled;
		}

		set {
			StoreButton.SetActive (value);
			_storeButtonEnabled = value;
		}
	}

    public void OnCollectBeymasterPoints(int points)
    {
        if (!levelingUp)
        {
            // During a level-up only the stored progress changes; the fill that follows the
            // discharge uses it.
            fillTween = new BasicTween(currLevelProgress, BeymasterManager.Instance.GetLevelProgress(), 0.5f, Ease.ExpoEaseOut);
        }
        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();
    }

    public void SetCoins(int value)
    {
        if (value == currCoins)
        {
            return;
        }

        // On a gain the effect is turned off and on again so it is re-enabled; on a loss it is
        // left hidden.
        if (value > currCoins)
        {
            CoinIconFX.SetActive(false);
            CoinIconFX.SetActive(true);
        }
        else {
            CoinIconFX.SetActive(false);
        }
        CoinPanelContainer.SetActive(false);
        CoinsText.text = value.ToString("#,##0");
        CoinPanelContainer.SetActive(true);
        currCoins = value;
    }



	void OnLevelUp(){
        levelingUp = true;

        // Dropping the fill tween keeps it from competing with the level-up tween over the meter.
        fillTween = null;
        levelUpTween = new BasicTween(currLevelProgress, 1, 0.5f, Ease.QuartEaseInOut);
    }

	
    public void Update()
    {
        if (fillTween != null)
        {
            // Each tween sets the meter from its current value and then steps; once complete, the
            // meter snaps to the target.
            SetMeterFill(fillTween.value);
            fillTween.Update();
            if (fillTween.IsComplete)
            {
                SetMeterFill(fillTween.to);
                fillTween = null;
            }
        }

        if (levelUpTween != null)
        {
            SetMeterFill(levelUpTween.value);
            levelUpTween.Update();
            if (levelUpTween.IsComplete)
            {
                SetMeterFill(levelUpTween.to);
                OnLevelUpComplete();
                levelUpTween = null;
            }
        }


        if (dischargeTween != null)
        {
            SetMeterFill(dischargeTween.value);
            dischargeTween.Update();
            if (dischargeTween.IsComplete)
            {
                SetMeterFill(dischargeTween.to);
                dischargeTween = null;
                // Refills from zero to the new level's progress and releases levelingUp.
                fillTween = new BasicTween(0, currLevelProgress, 0.5f, Ease.ExpoEaseOut, 0.2f);
                levelingUp = false;
            }
        }
    }

    void SetMeterFill(float perc) {
        // Progress maps to an x offset from 180 when empty to 0 when full, so 0.5 gives 90.
        MeterFillRect.anchoredPosition = new Vector2(Mathf.Lerp(180, 0, perc), 0);
    }

	void OnLevelUpComplete(){
		UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();
        // Refreshes the name, progress and icon for the new level before the meter empties.
        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();
        ProfileIcon.RefreshLevel();

        dischargeTween = new BasicTween(1, 0, 0.5f, Ease.ExpoEaseOut, 0.2f);
    }
}
