/*
 * Runs a simulated batch of battles for the local blade, shows rotating wait messages while it
 * runs, then animates three experience meters for the top, middle and bottom parts one after
 * another. Init starts the simulation coroutine. Update polls for its results and, on the first
 * frame they exist, sets up the meters and details panel and raises "init". Open staggers the
 * meters open, waits for the last one's "open" event, then fills them in order, forwarding each
 * "levelUp" and raising "complete" after the last. Kill removes the listeners from the meters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AvatarTrackResultsScreen : MonoBehaviour {

	[SerializeField]
	private AvatarResultsMeter topMeter;
	[SerializeField]
	private AvatarResultsMeter middleMeter;
	[SerializeField]
	private AvatarResultsMeter bottomMeter;

	[SerializeField]
	private AvatarTrackResultsDetails detailsPanel;
    [SerializeField]
    private GameObject resultsLoader;
    [SerializeField]
    private Text resultsLoaderText;

    private List<AvatarResultsMeter> meters;
    /// <summary>
    /// Index into meters of the meter now filling; it climbs from 0 to meters.Count, and reaching
    /// the count means every meter has filled.
    /// </summary>
    private int currentFillingMeter;

    private BeyBlade blade;
    private EventDispatcher _dispatch;

	private int bladeLevel = -1;
	private int bladeSlotIndex = -1;
	private int numBattles = -1;
	private float openDelay = 0.75f;
    private bool simulating;
    private DataManager.BattleResults results;

    /// <summary>
    /// Seconds each loading message stays on screen before the next is shown.
    /// </summary>
    private static float MESSAGE_WAIT_TIME = 5.0f;
    private float messageTimer = 0f;
    private List<string> messageIDs;
    private int messageIndex = 0;

	#region Public Functions

	public void Init () {
        messageIDs = new List<string>();
        messageIDs.Add("avatar_track_results_message_1");
        messageIDs.Add("avatar_track_results_message_2");
        messageIDs.Add("avatar_track_results_message_3");
        messageIndex = 0;
        gameObject.SetActive(true);
		detailsPanel.gameObject.SetActive(false);
	


        blade = BladeManager.Instance.GetLocalBlade();

		meters = new List<AvatarResultsMeter>();
		meters.Add(topMeter);
		meters.Add(middleMeter);
		meters.Add(bottomMeter);
		currentFillingMeter = 0;

		foreach(var meter in meters) {
			meter.gameObject.SetActive(false);
			// Each meter's level-up is re-raised on this screen's own dispatcher by OnLevelUp.
			meter.Dispatch.AddEventListener("levelUp", OnLevelUp);
		}

		bladeLevel = blade.Top.Level;
		bladeSlotIndex = PlayerSaveDataManager.Instance.CurrentBlade;
		numBattles = 10;
		// Clearing results makes Update wait for this simulation instead of reacting to an earlier
		// one.
		results = null;

        simulating = true;

        resultsLoader.SetActive(true);
        StartCoroutine(RunBattle());
	}

    public void Update()
    {
        // results is set by RunBattle when the simulation ends; clearing simulating makes the
        // meters get set up only once.
        if(results != null && simulating)
        {
            OnBattleSimulationComplete();
            simulating = false;
        }
        else
        {
            // messageTimer starts at 0, so the first message appears on the frame after it drops
            // below zero.
            if(messageTimer < 0)
            {
                UpdateMessage();
            }
            else
            {
                messageTimer -= Time.deltaTime;
            }
        }
    }

    private void UpdateMessage()
    {
        string messageID = messageIDs[messageIndex];

        // The index stops at the last message instead of wrapping, so after three messages the
        // last one is shown again every five seconds.
        messageIndex++;
        if(messageIndex == messageIDs.Count)
        {
            messageIndex = messageIDs.Count - 1;
        }
        else
        {
            // For every message but the last, the text object is switched off before it is
            // switched on again below.
            resultsLoaderText.gameObject.SetActive(false);
        }

        resultsLoaderText.text = Translator.Instance.Token(messageID);
        resultsLoaderText.gameObject.SetActive(true);
        messageTimer = MESSAGE_WAIT_TIME;

    }

    private IEnumerator RunBattle()
    {
        // Waits on the DataManager simulation, then reads LastSimulation; Update picks the results
        // up on a later frame.
        yield return DataManager.Instance.SimulateBattles(bladeSlotIndex, bladeLevel, numBattles);
        results = DataManager.Instance.LastSimulation;
    }

    private void OnBattleSimulationComplete()
    {
        resultsLoader.SetActive(false);

        // All three meters get the same run experience, and each one ends at the experience saved
        // for its own part, which the simulation has already added to.
        int bladeExperience = results.experience;
        int topExperience = PlayerSaveDataManager.Instance.GetBladeTopExp(blade.Top.name);
        int middleExperience = PlayerSaveDataManager.Instance.GetBladeMiddleExp(blade.Middle.name);
        int bottomExperience = PlayerSaveDataManager.Instance.GetBladeBottomExp(blade.Bottom.name);
        
        topMeter.Init(blade.Top, bladeExperience, topExperience);
        middleMeter.Init(blade.Middle, bladeExperience, middleExperience);
        bottomMeter.Init(blade.Bottom, bladeExperience, bottomExperience);

        detailsPanel.Init(results);

        Dispatch.DispatchEvent("init");
    }

    public void Open() {
		AudioManager.Instance.PlayCue("Audio/Cues/GameSummary_Open", 0, true);
		gameObject.SetActive(true);
		AvatarResultsMeter lastMeter = meters[0];
		detailsPanel.Open(openDelay);

		// Meters open 0.2 s apart starting at openDelay, so three meters open at 0.75, 0.95 and
		// 1.15 s.
		float delay = openDelay;
		for(int i = 0; i < meters.Count; ++i) {
			meters[i].Open(delay);
			lastMeter = meters[i];
			delay += .2f;
		}

		// Only the meter with the largest delay is listened to for "open" before filling starts.
		lastMeter.Dispatch.AddEventListener("open", OnMetersOpen);
	}

	public BladePart CurrentBladePart {
		get {
			// The blade part of the meter now filling, read by listeners of this screen's events.
			return meters[currentFillingMeter].BladePart;
		}
	}

	public EventDispatcher Dispatch {
		get {
			// The dispatcher is created on first access.
			if(_dispatch == null) {
				_dispatch = new EventDispatcher();
			}
			return _dispatch;
		}
	}

	#endregion
	
	#region Private Functions

	private void OnMetersOpen() {
		// The listener is removed before filling starts so a repeated "open" cannot restart the
		// sequence.
		meters[meters.Count - 1].Dispatch.RemoveEventListener("open", OnMetersOpen);
		FillMeter(meters[0]);
	}


	private void FillMeter(AvatarResultsMeter meter) {
		meter.FillMeter(true);
		// Each meter's "complete" chains to the next meter through OnMeterFillComplete.
		meter.Dispatch.AddEventListener("complete", OnMeterFillComplete);
	}

	private void OnMeterFillComplete() {
		meters[currentFillingMeter].Dispatch.RemoveEventListener("complete", OnMeterFillComplete);
		// The guard keeps the index from passing meters.Count; after the third meter it equals 3
		// and "complete" is raised instead of another fill.
		if(currentFillingMeter < meters.Count) {
			++currentFillingMeter;
		}
		if(currentFillingMeter < meters.Count) {
			FillMeter(meters[currentFillingMeter]);
		} else {
			Dispatch.DispatchEvent("complete");
		}
	}
	
	private void OnLevelUp() {
		Dispatch.DispatchEvent("levelUp");
	}

	public void Close() {
		gameObject.SetActive(false);
		detailsPanel.Close();
	}

	public void Kill() {
		foreach(AvatarResultsMeter meter in meters) {
			meter.Dispatch.RemoveEventListener("levelUp", OnLevelUp);
			meter.Dispatch.RemoveEventListener("open", OnMetersOpen);
			meter.Dispatch.RemoveEventListener("complete", OnMeterFillComplete);
		}
	}

	#endregion

	public void OnReturnFromLevelUp() {
		// After a level-up screen returns, the current meter's tween is rebuilt and filling
		// resumes unless that meter has already finished.
		if(!meters[currentFillingMeter].complete) {
			meters[currentFillingMeter].BuildMeterTween();
			meters[currentFillingMeter].FillMeter(false);
		}
	}
}
