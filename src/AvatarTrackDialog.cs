/*
 * Shows the avatar-track dialog for the blade slot picked in the current choose-blades state,
 * choosing one of three panels from the slot's saved scan and track flags and the current time.
 * Picking the new-track panel also starts the track: it marks the slot active, flags and saves
 * player data, and starts a countdown to the slot's track end. Update polls both timers each
 * frame, and when either reports complete it finishes the track on the slot, saves, builds a local
 * blade from the chosen blade and moves the game state to the avatar-track results. Exit closes
 * both timers and the overlay.
 */
using System;
using UnityEngine;

public class AvatarTrackDialog : DialogController
{

    #region Fields
    /// <summary>
    /// Opened in Enter and closed in Exit, so it is shown for the dialog's whole lifetime.
    /// </summary>
    [SerializeField]
    private OverlayPanelController overlay;

    /// <summary>
    /// The State setter hides all three panels and then shows only the one that matches the new
    /// value.
    /// </summary>
    [SerializeField]
    private GameObject unavailablePanel;

    [SerializeField]
    private GameObject newTrackPanel;

    [SerializeField]
    private GameObject inProgressPanel;

    /// <summary>
    /// Started when a track begins on this visit; inProgressTimer is started when resuming a track
    /// that has not yet ended.
    /// </summary>
    [SerializeField]
    private TimerDisplay newTrackTimer;

    [SerializeField]
    private TimerDisplay inProgressTimer;

    [SerializeField]
    private SnappyButton2 backButton;

    // local
    private PlayerSaveDataManager.BladeSlot currentSlot;
    
    // state
    private const string STATE_UNAVAILABLE = "unavailable";
    private const string STATE_NEW_TRACK="newTrack";
    private const string STATE_IN_PROGRESS="inProgress";
    /// <summary>
    /// Set once Update has handled completion, so the save and state change run only once per
    /// Enter, which resets it.
    /// </summary>
    private bool trackComplete;

    private string _state = string.Empty;

    #endregion

    #region DialogController implementation

    public override void Enter()
    {
        base.Enter();
        // Reset on every Enter because the same dialog instance can be entered again.
        _state = string.Empty;
        trackComplete = false;
        DateTime currentTime = DateTime.Now;
        currentSlot = null;
        // The cast requires the current game state to be a ChooseBladesState, or it throws
        // InvalidCastException.
        int currentSlotIndex = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetCurrentBladeSlotIndex();
        currentSlot = PlayerSaveDataManager.Instance.GetBladeSlot(currentSlotIndex);
        // With no slot, no State is set and no panel is changed, but the overlay still opens.
        if(currentSlot != null)
        {
            if(currentSlot.mWasScanned)
            {
                if(currentSlot.mTrackActive)
                {
                    // Compare is positive only when now is later than the track end, e.g. a track
                    // ending at 10:00 checked at 10:05; equal times fall to the in-progress
                    // branch.
                    if(DateTime.Compare(currentTime,currentSlot.mTrackEnd)>0)
                    {
                        // do nothing wait for update timer for complete!
                    }
                    else
                    {
                        State = STATE_IN_PROGRESS;
                    }
                }
                else
                {
                    State = STATE_NEW_TRACK;
                }
            }
            else
            {
                State = STATE_UNAVAILABLE;
            }
        }
        overlay.Open();
        // The lambda ignores the button id, so any click closes the dialog.
        backButton.AddEventListener(SnappyButtonEvent.CLICK, id => OnBackPressed());
        Entered();
    }
    
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        inProgressTimer.Close();
		newTrackTimer.Close();
        overlay.Close();
        Exited();
    }
    #endregion

    public void Update()
    {
        if (trackComplete)
            return;
        // Either timer is checked because only the one started by the State setter is running.
        if (inProgressTimer.Complete || newTrackTimer.Complete)
        {
            // The slot is completed and saved before the blade is built and the state changes, so
            // the results screen sees the finished track.
            currentSlot.CompleteAvatarTrack();
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            BladeDescription currentBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().CurrentBlade();
            BeyBlade bb = BladeManager.Instance.CreateBeyBlade(0, true, currentBlade);
            BladeManager.Instance.SetLocalBlade(bb);
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.AVATARTRACKRESULTS, -1);
            trackComplete = true;
        }
    }

    #region UI Handling

    private string State
    {
        get { return _state; }
        set
        {
            // Hiding everything first means a value that matches no case leaves all panels hidden.
            this.unavailablePanel.SetActive(false);
            this.newTrackPanel.SetActive(false);
            this.inProgressPanel.SetActive(false);

            switch(value)
            {
                case STATE_UNAVAILABLE:
                    this.unavailablePanel.SetActive(true);
                    break;
                case STATE_NEW_TRACK:
                    // Assigning this state writes and saves player data, not only the display, so
                    // it runs once per Enter.
                    currentSlot.mTrackActive = true;
                    PlayerSaveDataManager.Instance.UsedAvatarTrack = true;
                    PlayerSaveDataManager.Instance.SavePlayerData(true);
                    newTrackTimer.Init(currentSlot.mTrackEnd);
                    this.newTrackPanel.SetActive(true);
                    break;
                case STATE_IN_PROGRESS:
                    inProgressTimer.Init(currentSlot.mTrackEnd);
                    this.inProgressPanel.SetActive(true);
                    break;
            }
        }
    }

    #endregion

    #region Event Handling

    /// <summary>
    /// This should handle all three back action events from Back, Task Bar Back, and Device back
    /// </summary>
    public void OnBackPressed()
    {
        // Hides by name, so the string must match the name the dialog is registered under.
        DialogManager.Instance.Hide("AvatarTrackDialog", null);
    }

    public void OnCheckClick()
    {
        DialogManager.Instance.Hide("AvatarTrackDialog", null);
    }

    #endregion
}
