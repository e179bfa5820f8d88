/*
 * Shows the end-of-match summary from the MatchResultModel singleton. Init must run before Open,
 * because it sets up the currency, bonus panels and the three part meters and builds the meter
 * list. Open staggers the panels in. On the first Open after Init or Close, the meters open, and
 * an "open" listener on the last one starts a chain: each meter's "complete" event fills the next,
 * then the Beymaster meter gets the match's points, and its OnComplete shows the continue button.
 * currentFillingMeter is the shared cursor through that chain.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MatchResultsScreen : MonoBehaviour
{
	[SerializeField]
	private Text headlineText;
	[SerializeField]
	private GameObject continueButton;

    [SerializeField]
    private MatchResultsMeter topMeter;
    [SerializeField]
    private MatchResultsMeter middleMeter;
    [SerializeField]
    private MatchResultsMeter bottomMeter;
    public MatchResultsBeymasterMeter BeymasterMeter;
	
	public MatchResultsBonusPanel2 CoinBonusPanel;
	public MatchResultsBonusPanel2 XPBonusPanel;
	public MatchResultsBonusPanel2 BeymasterBonusPanel;

    [SerializeField]
    private StoreUI currencyPanel;

	public float openDelay = 0.75f;
	public float continueButtonEaseTime = 0.35f;
	public float continueButtonFuse = 2f;

	public float bonusPanelFuse = 1f;

	MatchResultModel model;

    List<MatchResultsMeter> meters;
    int currentFillingMeter = 0;

	bool _open = false;

    bool currencyUpdated = false;
    /// <summary>
    /// Counts down in Update; on the frame after it runs out, the currency panel jumps to the saved
    /// total, once.
    /// </summary>
    float currencyDelayTimer = CURRENCY_DELAY;
    const float CURRENCY_DELAY = 1.2f;

    public void Init()
	{
		model = MatchResultModel.Instance;
        currencyUpdated = false;
        currencyDelayTimer = CURRENCY_DELAY;

        // The saved total already includes this match's coins, so the panel starts at the balance
        // before the match. Example: 1500 saved, 200 coins and 50 bonus give 1250, and Update
        // later shows 1500.
        currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints() - model.Coins - model.BonusCoins);

		CoinBonusPanel.Close();
		XPBonusPanel.Close();
		BeymasterBonusPanel.Close();
        BeymasterMeter.Close();
        BeymasterMeter.Init();
		
		// Each bonus panel gets the total with the bonus included, plus the bonus part alone; the
		// Beymaster panel has no bonus part.
		CoinBonusPanel.Init(model.Coins + model.BonusCoins, model.BonusCoins);
		XPBonusPanel.Init(model.XP + model.BonusXP, model.BonusXP);
		BeymasterBonusPanel.Init(model.Result.beymasterPointReward, 0);

        meters = new List<MatchResultsMeter>();
        meters.Add(topMeter);
        meters.Add(middleMeter);
        meters.Add(bottomMeter);

        currentFillingMeter = 0;

		headlineText.text = Translator.Instance.Token(model.Result.headlineID);

		// Each meter gets its part, the XP gained with the bonus added, and that part's XP from
		// the model.
		topMeter.Init(model.CurrentBeyBlade.Top, model.Result.topXP + model.BonusXP, model.TopXP);
		middleMeter.Init(model.CurrentBeyBlade.Middle, model.Result.middleXP + model.BonusXP, model.MiddleXP);
		bottomMeter.Init(model.CurrentBeyBlade.Bottom, model.Result.bottomXP + model.BonusXP, model.BottomXP);

		_open = false;
	}

    
    public void Open(bool hasOpened = false)
    {
		gameObject.SetActive(true);
        if (!hasOpened) {
            AudioManager.Instance.PlayCue("Audio/Cues/GameSummary_Open", 0, true);
        }
		CoinBonusPanel.Open(bonusPanelFuse);
		XPBonusPanel.Open(bonusPanelFuse + 0.2f);
		BeymasterBonusPanel.Open(bonusPanelFuse + 0.4f);
        BeymasterMeter.Open();

		continueButton.SetActive(false);
		// Meters open and get the listener only once per Init or Close; a repeat Open only replays
		// the panels.
		if(!_open)
		{
            MatchResultsMeter lastMeter = meters[0];
            // Meters open 0.2 s apart: with the default 0.75 s, that is at 0.75, 0.95 and 1.15.
            float delay = openDelay;
            for (int i = 0; i < meters.Count; i++)
            {
			    meters[i].Open(delay);
                lastMeter = meters[i];
                delay += 0.2f;
            }

            // The last meter to open starts the fill chain, so the fills wait until every meter is
            // shown.
            lastMeter.dispatch.AddEventListener("open", OnMetersOpen);

		}
		
		_open = true;
    }

    public void Update()
    {
        if (currencyDelayTimer > 0)
        {
            currencyDelayTimer -= Time.deltaTime;
        }
        else if (!currencyUpdated) {
            currencyUpdated = true;
            currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
        }

		
	}

    void OnMetersOpen()
    {
        meters[meters.Count - 1].dispatch.RemoveEventListener("open", OnMetersOpen);
        FillMeter(meters[0]);
    }

    void FillMeter(MatchResultsMeter meter)
    {
        meter.FillMeter(true);
        meter.dispatch.AddEventListener("complete", OnMeterFillComplete);
    }

    void OnMeterFillComplete()
    {
        // The listener comes off the meter that just finished before the cursor moves on.
        meters[currentFillingMeter].dispatch.RemoveEventListener("complete", OnMeterFillComplete);
        if (currentFillingMeter < meters.Count)
        {
            currentFillingMeter++;
        }

        if (currentFillingMeter < meters.Count)
        {
            FillMeter(meters[currentFillingMeter]);
        }
        else
        {
            // Once every meter has filled, the Beymaster meter takes the match's points, and its
            // OnComplete ends the chain.
            BeymasterMeter.OnComplete += OnBeymasterMeterComplete;
            BeymasterMeter.AddPoints(model.Result.beymasterPointReward);
        }

    }

    void OnBeymasterMeterComplete()
    {
        BeymasterMeter.OnComplete -= OnBeymasterMeterComplete;
		continueButton.SetActive(true);
    }

    public void Close()
    {
		gameObject.SetActive(false);
        BeymasterMeter.Kill();
        _open = false;
        // The next Open fills the meters again from the first.
        currentFillingMeter = 0;
    }

    public void Kill()
    {
        // Detaches both chain handlers from every meter, whatever stage the chain reached.
        foreach (MatchResultsMeter meter in meters)
        {
            meter.dispatch.RemoveEventListener("open", OnMetersOpen);
            meter.dispatch.RemoveEventListener("complete", OnMeterFillComplete);
        }
    }

    public void OnReturnFromLevelUp()
    {
		// Resumes the meter at the cursor if its fill was left unfinished. Its "complete" listener
		// from FillMeter is still attached, so the chain carries on from there.
		if (!meters[currentFillingMeter].complete)
        {
            meters[currentFillingMeter].BuildMeterTween();
			meters[currentFillingMeter].FillMeter(false);
        }
    }

    public bool IsOpen {
		get { return _open; }
	}
}
