/*
 * Runs the blade room screen, where the player browses saved blades, swaps their disc and driver
 * parts, and reaches history, scan, avatar tracking and battle. Enter wires the sub-controllers,
 * button and swipe listeners and the model's "bladeChange" listener; Exit removes the same
 * subscriptions, so the two must stay paired. Swipes and clicks cycle parts on the current
 * ChooseBlade, call model.ChangeBlade, then refresh two cached stat sets that drive the type icons
 * and the modify bars. Modify mode starts in ModifyBlade, which separates the blade, and ends when
 * Cancel or Save fuse it again. The FuseStarted callback then saves if asked and flips the mode
 * back. A first-visit tutorial advances one page per NextTutorialPage call, and while it runs,
 * battle and back navigation are blocked.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Used as a dialog whose Enter and Exit bracket one visit to the blade room. Nearly every action
/// reaches the blade through the current game state cast to ChooseBladesState, so these methods
/// assume that state is active.
/// </summary>
public class ChooseBladeDialog : DialogController 
{
  [SerializeField]
  private BladeRoomStats stats;                   // controller for blade stats
  [SerializeField]
  private BladeRoomHistoryPanelController historyPanel;   // controller for blade history
  [SerializeField]
  private BladeRoomModifyStatsController modifyStats;     // controller for stats that are modified
  [SerializeField]
  private BladeRoomHeadlineController headline;           // controller for states summary (Duel/Q-series/modify)
  [SerializeField]
  private BladeRoomBottomNavigation bottomNavigation;     // controller for bottom navigation bar
  [SerializeField]
  private AvatarTrackButton avatarTrackButton;            // controller for avatar tracking
  [SerializeField]
  private BladeRoomPartSelector middlePartSelector;       // controller for disc selection
  [SerializeField]
  private BladeRoomPartSelector bottomPartSelector;       // controller for driver selection
  [SerializeField]
  private BladeSelectPanelController bladeSelector;       // control for blade selection (types + slots)

  // Tuts
  [SerializeField]
  private SnappyButton2[] buttons;                // The buttons we need to enable and disable during tutorial
  [SerializeField]
  private CanvasGroup tutorialDimmer;             // done darken background for tutorial
  [SerializeField]
  private GameObject welcomeTutorial;             // points to welcome tutorial text object
  [SerializeField]
  private GameObject bladeTypeTutorial;           // points to blade type tutorial text object
  [SerializeField]
  private GameObject avatarTrackTutorial;         // points to avatar tracking tutorial text object
  [SerializeField]
  private GameObject statsTutorial;               // points to stats tutorial text object
  [SerializeField]
  private GameObject storeTutorial;               // points to the store tutorial text object
  [SerializeField]
  private GameObject battleHistoryTutorial;       // points to battle history tutorial text object
  [SerializeField]
  private GameObject scanTutorial;                // points to scan button text object
  [SerializeField]
  private GameObject battleTutorial;              // points to battle button text object
  [SerializeField]
  private GameObject continueTutorial;            // points to continue tutorial text object 

  [SerializeField]
  private GameObject modifyTutorial;              // points to modify tutorial text object

  /// <summary>
  /// Type icons for the modified blade, driven by mModifiedBladeStats; Icons below shows the
  /// unmodified blade's type from mCurrentBladeStats.
  /// </summary>
  [SerializeField]
  private BladeRoomTypeIconGroup modifyIcons;     

  // Exposed for point to point tutorial
  public BladeRoomTypeIconGroup Icons;
  /// <summary>
  /// These swatch buttons are open only in modify mode and are recoloured from the model's current
  /// parts after every part change.
  /// </summary>
  public BladeRoomSwatchButton LayerSwatchButton;
  public BladeRoomSwatchButton DiskSwatchButton;
  public BladeRoomSwatchButton DriverSwatchButton;
  /// <summary>
  /// The layer panel takes clicks and swipes, while the disc and driver panels take only swipes;
  /// each listener is registered with its panel id so the shared handlers can tell them apart.
  /// </summary>
  public InputPanel layerInput;
  public InputPanel discInput;
  public InputPanel driverInput;

  [SerializeField]
  private BladeRoomRipFireController ripFireUI;

  public ElitePromoProgressController ElitePromo;
  public ElitePromoTimerController ElitePromoTimer;

  private BladeRoomEnvironmentController environment;                 // controller for environment (lights, blade)

  /// <summary>
  /// Local Y of the layer input panel in modify and choose modes; Update moves the panel to one of
  /// these every frame.
  /// </summary>
  private float layerInputModifyY = 55.0f;
  private float layerInputSelectY = -35.0f;

  /// <summary>
  /// Tutorial pages run in the order set by NextTutorialPage's switch, not in the order declared
  /// here (Modify comes right after Stats).
  /// </summary>
  enum TutorialState
  {
    None,
    Welcome,
    BladeType,
    Stats,
    AvatarTrack,
    Store,
    BattleHistory,
    Scan,
    Battle,
    Modify,
    Continue,
  }
  
  private TutorialState tutorialState;
  /// <summary>
  /// Baseline stats, captured when a blade is selected or modify mode begins; part swaps leave it
  /// unchanged so the bars can compare before and after.
  /// </summary>
  private BladeManager.BladeStats mCurrentBladeStats;
  /// <summary>
  /// Live stats of the blade as currently assembled, re-read every frame while modifying and after
  /// each disc or driver swap.
  /// </summary>
  private BladeManager.BladeStats mModifiedBladeStats;
  private bool mIsModifying;
  /// <summary>
  /// Set by Save so that FuseStarted knows to save the blade before leaving modify mode; Cancel
  /// leaves it false.
  /// </summary>
  private bool mNeedToSave;

  /// <summary>
  /// Cleared in Enter so the first Update re-reads both stat sets and refreshes the icons once the
  /// scene has had a frame to set up.
  /// </summary>
  private bool mIconsInitialized;

  private BladeRoomModel model;
  
  /// <summary>
  /// Seconds since modify mode was last entered or cancelled, summed in Update; ModifyBlade acts
  /// only once this passes one second.
  /// </summary>
  private float mTimeSinceModifySelected;

  private bool _battleModeSelectOpen;

  /// <summary>
  /// The two stat objects are created once here and reused as buffers passed to GetCurrentStats, so
  /// they must exist before Enter or Update runs.
  /// </summary>
  public override bool Initialize(string name)
  {
    mCurrentBladeStats = new BladeManager.BladeStats();
    mModifiedBladeStats = new BladeManager.BladeStats();
    // Call base class method.
    base.Initialize(name);
    return true;
  }

  public override void Terminate()
  {
    // Call base class method.
    base.Terminate();
  }
  
  /// <summary>
  /// The order matters: sub-controllers are initialised before the environment and model are used,
  /// the blade is loaded before choose mode reads its parts, and the tutorial starts from None so
  /// NextTutorialPage picks the first page from save data.
  /// </summary>
  public override void Enter()
  {
    // Call base class method.
    base.Enter();
    AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 0, true);
    MusicManager.Instance.Play("Theme_General", true);
    
    // Registered here and removed in Exit; without the removal a later visit would add a second
    // listener.
    model = BladeRoomModel.Instance;
    model.AddEventListener("bladeChange", onBladeChange);
    
    // initialize controllers
    stats.Init();
    modifyStats.Init();
    headline.Init();
    bottomNavigation.Init();
    bladeSelector.Init();
    middlePartSelector.Init();
    bottomPartSelector.Init();
    historyPanel.Init();
    _battleModeSelectOpen = false;

    
    ElitePromoTimer.Enter();
    
    // connect buttons to callbacks
    PromoContestManager.Instance.OnRewardEarned += OnPromoContestRewardEarned;
    foreach (SnappyButton2 s in buttons) 
      s.AddEventListener("click", OnButtonClicked);
    ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
    // The environment wraps the scene transforms of the current ChooseBlade; it is rebuilt on
    // every Enter and shut down in Exit.
    environment = new BladeRoomEnvironmentController(chooseBlade.environtmentTransform, chooseBlade.bladeTransform);
    
    model.ChangeBlade();
    
    EnableInputPanels();
    
    // Every visit starts in choose mode, whatever mode the last visit ended in.
    SwitchToModifyBlade(false);
    mIconsInitialized = false;
    // start tutoral
    tutorialState = TutorialState.None;
    NextTutorialPage();
    Entered();

  }

  /// <summary>
  /// Pairs with DisableInputPanels, which must remove exactly the same event, handler and panel-id
  /// triples.
  /// </summary>
  private void EnableInputPanels() {
    layerInput.Dispatch.AddEventListener("click", OnIputPanelClick, (int)InputPanel.InputPanelID.Layer);
    layerInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Layer);
    layerInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Layer);

    discInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Middle);
    discInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Middle);

    driverInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Bottom);
    driverInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Bottom);
  }

  private void DisableInputPanels() {

    layerInput.Dispatch.RemoveEventListener("click", OnIputPanelClick, (int)InputPanel.InputPanelID.Layer);
    layerInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Layer);
    layerInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Layer);

    discInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Middle);
    discInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Middle);

    driverInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)InputPanel.InputPanelID.Bottom);
    driverInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)InputPanel.InputPanelID.Bottom);
  }
  
  /// <summary>
  /// Tapping the layer panel toggles modify mode, entering it through ModifyBlade and leaving it
  /// through Cancel. Slots holding a contest configuration ignore the tap, so contest blades cannot
  /// be modified this way.
  /// </summary>
  private void OnIputPanelClick(int panelID) {
    if (CurrentSlotIsContest()) {
      return;
    }
    if (panelID == (int)InputPanel.InputPanelID.Layer) {
      if (!mIsModifying) {
        ModifyBlade();
      }
      else {
        Cancel();
      }
    }
  }

  /// <summary>
  /// Looks up the saved slot at the ChooseBlade's current index. It returns true as soon as any
  /// configuration id in that slot is a contest config, and false for a slot with no ids.
  /// </summary>
  private bool CurrentSlotIsContest() {
    PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.mBladeSlots[((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentSlot()];
    foreach (int config in slot.mConfigurationIds) {
      if (PromoContestManager.Instance.IsContestConfig(config)) {
        return true;
      }
    }
    return false;
  }
  
  /// <summary>
  /// Same scan as CurrentSlotIsContest, but it also returns the first matching configuration id,
  /// and -1 when none matches.
  /// </summary>
  private bool TryGetCurrentContestId(out int contestId) {
    contestId = -1;
    PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.mBladeSlots[((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentSlot()];
    foreach (int config in slot.mConfigurationIds) {
      if (PromoContestManager.Instance.IsContestConfig(config)) {
        contestId = config;
        return true;
      }
    }
    return false;
  }
  
  
  

  /// <summary>
  /// Directions differ per panel: a left swipe moves to the next blade on the layer panel but to
  /// the previous disc or driver. OnInputPanelSwipeRight mirrors this, and unknown panel ids do
  /// nothing.
  /// </summary>
  private void OnInputPanelSwipeLeft(int panelID) {
    switch (panelID) {
      case (int)InputPanel.InputPanelID.Layer:
        NextBlade();
        break;
      case (int)InputPanel.InputPanelID.Middle:
        PrevMiddle();
        break;
      case (int)InputPanel.InputPanelID.Bottom:
        PrevBottom();
        break;
    }
  }

  private void OnInputPanelSwipeRight(int panelID) {
    switch (panelID) {
      case (int)InputPanel.InputPanelID.Layer:
        PrevBlade();
        break;
      case (int)InputPanel.InputPanelID.Middle:
        NextMiddle();
        break;
      case (int)InputPanel.InputPanelID.Bottom:
        NextBottom();
        break;
    }
  }
  
  /// <summary>
  /// Undoes Enter's subscriptions before shutting down controllers; the model listener is removed
  /// before model.Reset so the reset cannot call back into this dialog.
  /// </summary>
  public override void Exit(bool terminate)
  {
    // Call base class method.
    base.Exit(terminate);
    
    foreach (SnappyButton2 s in buttons) 
      s.RemoveEventListener("click", OnButtonClicked);
    
    DisableInputPanels();
    PromoContestManager.Instance.OnRewardEarned -= OnPromoContestRewardEarned;

    ElitePromoTimer.Exit();
    
    stats.Exit();
    environment.Exit();
    bottomNavigation.Exit();
    historyPanel.Exit();
    bladeSelector.Exit();
    middlePartSelector.Exit();
    bottomPartSelector.Exit();
    
    model.RemoveEventListener("bladeChange", onBladeChange);
    
    model.Reset();
    
    Exited();
  }

  /// <summary>
  /// Only refreshes the coin display from the saved point total; the contest data passed in is not
  /// read.
  /// </summary>
  private void OnPromoContestRewardEarned(PromoConstestData constestData) {
    playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
  }

  /// <summary>
  /// Fuses a separated blade before moving the tutorial on. FuseStarted is then called back, which
  /// flips the modify mode and calls model.ChangeBlade.
  /// </summary>
  public void ResetTutorial() 
  {
    // fuse the blade immediately
    if (!((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().IsFused())
      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().FuseBlade(true, FuseStarted);
    
    NextTutorialPage();
  }
  
  private void OnButtonClicked(string buttonID)
  {
    switch (buttonID) 
    {
      case "history":
        ShowHistory(); break;
      case "scan":
        ScanBlade(); break;
      case "avatarTrack":
        AvatarTrack(); break;
      case "battle":
        Play(); break;
      case "modify" :
        ModifyBlade(); break;
      case "cancel":
        Cancel(); break;
      case "save":
        Save(); break;
    }
  }
  
  /// <summary>
  /// Runs every frame: it adds the frame time to the modify cooldown, does the one-time refresh
  /// after Enter, ticks the environment, updates the modify bars, and places the layer panel for
  /// the current mode.
  /// </summary>
  private void Update()
  {
    mTimeSinceModifySelected = mTimeSinceModifySelected + Time.deltaTime;
    // The one-time refresh calls model.ChangeBlade a second time after Enter, and only then marks
    // the icons as initialised.
    if (!mIconsInitialized) {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateTypeIcons();
    UpdateModifyIcons();

      model.ChangeBlade();
      mIconsInitialized = true;
    }
    environment.Update();

    // Called every frame but returns at once unless modify mode is on, so the stat bars follow
    // part swaps as soon as they happen.
    UpdateStatBars(true);
    if (mIsModifying) {
      layerInput.transform.localPosition = new Vector3(0.0f, layerInputModifyY, 0.0f);
      // In modify mode the layer panel is moved up and stops taking swipes, so the player cannot
      // switch blades while editing parts; it still takes the tap that cancels.
      layerInput.SwipingEnabled = false;
    }
    else {
      layerInput.transform.localPosition = new Vector3(0.0f, layerInputSelectY, 0.0f);
      layerInput.SwipingEnabled = true;
    }
  }
  
  /// <summary>
  /// Re-reads only the modified stats; the baseline stays as captured when modify mode began, so
  /// the bars show the change the swapped parts make.
  /// </summary>
  private void UpdateStatBars(bool animate)
  {
    if (!mIsModifying)
      return;
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    modifyStats.UpdateStats(mCurrentBladeStats, mModifiedBladeStats, animate);
  }
  
  public void ShowHistory()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).ShowHistory();
  }
  
  /// <summary>
  /// Switching to another blade gives a new baseline, so both stat sets are re-read and both icon
  /// groups refreshed. PrevBlade does the same in the other direction.
  /// </summary>
  public void NextBlade()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBlade();
    model.ChangeBlade();
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateTypeIcons();
    UpdateModifyIcons();
    LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
  }
  
  public void PrevBlade()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBlade();
    model.ChangeBlade();

    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateTypeIcons();
    UpdateModifyIcons();
    LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
  }
  
  /// <summary>
  /// Disc and driver swaps change only the modified stats; the baseline is kept so the comparison
  /// still starts from the blade as it was before modifying.
  /// </summary>
  public void PrevMiddle()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevMiddle();
    model.ChangeBlade();
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateModifyIcons();
    DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
  }
  
  public void NextMiddle()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextMiddle();
    model.ChangeBlade();
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateModifyIcons();
    
    DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
  }
  
  public void PrevBottom()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBottom();
    model.ChangeBlade();
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateModifyIcons();
    // The driver handlers also recolour the disc swatch along with the driver swatch.
    DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
    DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
  }
  
  public void NextBottom()
  {
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBottom();
    model.ChangeBlade();
    
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
    UpdateModifyIcons();
    DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
    DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
  }
  
  /// <summary>
  /// Entering modify mode separates the blade first, so the baseline stats are read from it just
  /// before the mode switch. At 60 frames per second the one-second gate means about 61 frames must
  /// pass after the last modify or cancel.
  /// </summary>
  public void ModifyBlade() 
  {
    // fix bug with modifying and returning that was allowing players to cancel or save
    // too quickly and leave the blade in a state where it could not be handled (nothing
    // would initialize, pieces wouldn't move, it was dead).
    if (mTimeSinceModifySelected > 1.0f) {
      mTimeSinceModifySelected = 0.0f;
      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().SeparateBlade();
      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
      AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Modify", 0, true);
      // Toggles the mode rather than forcing modify mode, so a "modify" click received while
      // already modifying switches back to choose mode.
      SwitchToModifyBlade(!mIsModifying);
      }
  }
  
  /// <summary>
  /// Resets the cooldown and starts fusing the blade; the return to choose mode happens later in
  /// FuseStarted, not here.
  /// </summary>
  public void Cancel()
  {
    mTimeSinceModifySelected = 0.0f;
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().FuseBlade(true, FuseStarted);
  }
  
  /// <summary>
  /// Only sets the flag and starts the fuse; the save itself happens in FuseStarted once fusing
  /// begins.
  /// </summary>
  public void Save()
  {
    mNeedToSave = true;
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().FuseBlade(false, FuseStarted);    
  }
  
  public void Play() 
  {
    // The tutorial flag blocks battle even from the battle button, so the tutorial's own Battle
    // step (PlayTutorial) is the only route while the flag is set.
    if (_tutorialEnabled) {
      return;
    }
    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MAIN);
  }
  
  public void ScanBlade()
  {
    if (IsExiting) {
      return;
    }
    
    // The current slot index is passed on so the scan state knows which slot the scan is for.
    int slot = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentSlot();
    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.SCAN, slot, false);
  }

  /// <summary>
  /// The back action leaves to the intro screen from choose mode; from modify mode it cancels,
  /// which fuses the blade and returns to choose mode. Both are ignored during the tutorial or
  /// while the dialog is exiting.
  /// </summary>
  protected override void OnBack() {
    if (_tutorialEnabled) {
      return;
    }
    if (IsExiting) {
      return;
    }
    if (model.State == "chooseBlade") {
      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.INTRO, -1, false);
    }
    else {
      Cancel();
    }
  }
  
  public void AvatarTrack()
  {
    if (IsExiting) {
      return;
    }
    
    avatarTrackButton.OnClick();
  }
  
  /// <summary>
  /// Shows one tutorial page above a dimmer, or hides them all when tutorialPage is null. The
  /// dimmer is moved to the end of its sibling list first, so the page and any highlighted object
  /// moved after it are drawn on top of the dimmer. All ten pages are then turned off, and only the
  /// chosen one is turned back on.
  /// </summary>
  private void SwitchTo(GameObject tutorialPage, GameObject highlightObject, TutorialState newState)
  {
    // switch the tutorial text
    tutorialDimmer.transform.SetAsLastSibling();
    if (tutorialPage != null)
    {
      tutorialPage.transform.SetAsLastSibling();
      if (!tutorialDimmer.gameObject.activeSelf) {
        tutorialDimmer.gameObject.SetActive(true);
      }
      if (highlightObject != null)
        highlightObject.transform.SetAsLastSibling();
    }
    else
    {
      tutorialDimmer.gameObject.SetActive(false);
    }
    
    welcomeTutorial.SetActive(false);
    bladeTypeTutorial.SetActive(false);
    statsTutorial.SetActive(false);
    avatarTrackTutorial.SetActive(false);
    storeTutorial.SetActive(false);
    battleHistoryTutorial.SetActive(false);
    scanTutorial.SetActive(false);
    battleTutorial.SetActive(false);
    modifyTutorial.SetActive(false);
    continueTutorial.SetActive(false);
    
    if (tutorialPage != null) {
      tutorialPage.SetActive(true);
    }
    tutorialState = newState;
  }
  
  /// <summary>
  /// True while a tutorial page is up; Play and OnBack check it. NextTutorialPage sets it first and
  /// clears it only when no tutorial is due or after the Continue page. The Battle step returns to
  /// None without clearing it.
  /// </summary>
  bool _tutorialEnabled;
  
  /// <summary>
  /// Each call moves one step forward from tutorialState. From None it picks the first-battle
  /// sequence, the post-battle Continue page, or nothing, based on saved tutorial flags. Example: a
  /// new player goes Welcome, BladeType, Stats, Modify, Store, BattleHistory, Scan, AvatarTrack,
  /// Battle, then PlayTutorial and back to None.
  /// </summary>
  public void NextTutorialPage()
  {
    _tutorialEnabled = true;
    switch (tutorialState)
    {
      case TutorialState.None:
        if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle))
        {
          SwitchTo(welcomeTutorial, null, TutorialState.Welcome);
        }
        else if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle))
        {
          SwitchTo(continueTutorial, null, TutorialState.Continue);
        }
        else {
          _tutorialEnabled = false;
        }
        break;
      case TutorialState.Welcome:
        SwitchTo(bladeTypeTutorial, null, TutorialState.BladeType);
        break;
      case TutorialState.BladeType:
        // The stats panel is passed as the highlight so it sits above the dimmer while its page is
        // shown.
        SwitchTo(statsTutorial, stats.gameObject, TutorialState.Stats);
        break;
      case TutorialState.Stats:
        // Sends the stats panel back to the start of its sibling list, undoing the highlight from
        // the previous step so the dimmer covers it again.
        stats.gameObject.transform.SetAsFirstSibling();
        SwitchTo(modifyTutorial, null, TutorialState.Modify);
        break;
      case TutorialState.Modify:
        SwitchTo(storeTutorial, null, TutorialState.Store);
        break;
      case TutorialState.Store:
        SwitchTo(battleHistoryTutorial, null, TutorialState.BattleHistory);
        break;
      case TutorialState.BattleHistory:
        SwitchTo(scanTutorial, null, TutorialState.Scan);
        break;
      case TutorialState.Scan:
        SwitchTo(avatarTrackTutorial, null, TutorialState.AvatarTrack);
        break;
      case TutorialState.AvatarTrack:
        SwitchTo(battleTutorial, null, TutorialState.Battle);
        break;
      case TutorialState.Battle:
        
        ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).PlayTutorial();
        SwitchTo(null, null, TutorialState.None);
        break;
      case TutorialState.Continue:
        // Only the Continue page records its completion flag and saves it here; the first-battle
        // flag is not set in this method.
        PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        PlayerSaveDataManager.Instance.SavePlayerData(false);
        SwitchTo(null, null, TutorialState.None);
        _tutorialEnabled = false;
        break;
    }
  }
  
  /// <summary>
  /// The parameter means "enter modify mode", so choosing (its negation) is the choose-blade branch.
  /// mIsModifying is assigned only at the end, so the UpdateStatBars(false) call sees the new mode
  /// and snaps the bars without animating.
  /// </summary>
  private void SwitchToModifyBlade(bool modify)
  {    
    // The choose branch closes the part editors and opens the blade list and history, and the
    // modify branch does the reverse; both must close what the other opens or panels from both
    // modes stay visible.
    bool choosing = !modify;
    if (choosing)
    {
      stats.Open(0f);
      model.State = "chooseBlade";
      headline.ShowPanel();
      middlePartSelector.Close();
      bottomPartSelector.Close();
      // Selector labels are refreshed while closed so they already show the current parts the next
      // time modify mode opens them.
      middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName, model.CurrentBlade.middle.AliasName, model.CurrentBlade.middle.Level);
      bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName, model.CurrentBlade.bottom.AliasName, model.CurrentBlade.bottom.Level);

      ripFireUI.Close();

      LayerSwatchButton.Close();
      DiskSwatchButton.Close();
      DriverSwatchButton.Close();
      Icons.Reset();
      // The type icons are updated once before the baseline is re-read and once after, so the
      // final icons match the fresh stats.
      UpdateTypeIcons();

      modifyStats.Close();
      bladeSelector.Open();
      historyPanel.Open();

      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
      UpdateTypeIcons();
    }
    else
    {
      stats.Close();
      model.State = "modifyBlade";
      modifyIcons.Reset();
      UpdateModifyIcons();
      headline.HidePanel();

      // A top with FusedLayer set leaves the disc selector closed, so only the driver can be
      // swapped for that blade.
      if(!model.CurrentBlade.top.FusedLayer) {
        middlePartSelector.Open();
      }

      bottomPartSelector.Open();



      ripFireUI.Open();
      BladeDriver bottom = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom();
      if (bottom != null) {
        // A driver counts as switch-strike capable if it reports an ability other than NONE or
        // carries a BladePartSwitch component; onBladeChange uses the same test for the top and
        // the driver.
        if (bottom.SwitchStrikeAbility != SSTPartAbility.SST_Ability.NONE || bottom.gameObject.GetComponent<BladePartSwitch>() != null) {
          bottomPartSelector.SetSST(true);
        }
        else {
          bottomPartSelector.SetSST(false);
        }
        bottomPartSelector.SetIsSlingShock(bottom.IsSlingShock);
        bottomPartSelector.SetIsRipFire(bottom.RipFire);

      }

      LayerSwatchButton.Open();
      DiskSwatchButton.Open();
      DriverSwatchButton.Open();
      modifyStats.Open();
      bladeSelector.Close();
      historyPanel.Close();
    }
    mIsModifying = modify;
    UpdateStatBars(false);    
  }
  
  /// <summary>
  /// Callback passed to FuseBlade by Cancel, Save and ResetTutorial. It saves the blade only after
  /// Save and clears the flag so a later Cancel does not save. It then flips the mode and reloads
  /// the blade into the model.
  /// </summary>
  private void FuseStarted()
  {
    if (mNeedToSave)
    {
      ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().SaveCurrentBlade();
      mNeedToSave = false;
    }

    SwitchToModifyBlade(!mIsModifying);
    model.ChangeBlade();
  }

  /// <summary>
  /// Runs on the model's "bladeChange" event and brings every panel in line with the current slot.
  /// Contest slots turn off modifying and show the promo; the timer and contest navigation appear
  /// only while the challenge still has time left. The slot-based panels update only when the slot
  /// exists, but the three swatches are always recoloured.
  /// </summary>
  private void onBladeChange() {
    int currentBladeSlotIndex = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetCurrentBladeSlotIndex();

    int contestId;
    if (TryGetCurrentContestId(out contestId)) {
      bladeSelector.SetModifyEnabled(false);
      ElitePromo.gameObject.SetActive(true);
      // GetContest is called here and again on the next line for the same id, and both results are
      // used.
      ElitePromo.Init(((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop(), PromoContestManager.Instance.GetContest(contestId));
      PromoConstestData data = PromoContestManager.Instance.GetContest(contestId);
      if (data.ChallengeTimesUp) {
        bottomNavigation.SetContenstMode(false);
        ElitePromoTimer.Hide();
      }
      else {
        ElitePromoTimer.SetContest(data);
        bottomNavigation.SetContenstMode(true);
        ElitePromoTimer.Show();
      }
    }
    else {
      bladeSelector.SetModifyEnabled(true);
      ElitePromo.gameObject.SetActive(false);
      bottomNavigation.SetContenstMode(false);
      ElitePromoTimer.Hide();
    }
    
    if (PlayerSaveDataManager.Instance.GetBladeSlot(currentBladeSlotIndex) != null) {
      PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(currentBladeSlotIndex);
      
      avatarTrackButton.UpdateStatus(slot);
      string spiritThumb = BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(currentBladeSlotIndex).mTop).SpiritThumb;

      // The spirit image is reloaded only when the thumb differs from the one on show, so
      // switching between blades with the same top skips the reload.
      if (historyPanel.CurrentSpirit != spiritThumb) {
        historyPanel.UpdateSpirit(spiritThumb);
      }
      historyPanel.UpdateContent(slot);
      UpdateStatBars(true);

      bool displaySST = false;
      BladeLayer top = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop();
      if (top != null) {
        if (top.SwitchStrikeAbility != SSTPartAbility.SST_Ability.NONE || top.gameObject.GetComponent<BladePartSwitch>() != null) {
          displaySST = true;
        }
      }
      // The headline is told whether the top can switch-strike and whether this slot is a contest
      // slot.
      headline.ChangeContent(displaySST, CurrentSlotIsContest());

      BladeDriver bottom = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom();
      if (bottom != null) {
        if (bottom.SwitchStrikeAbility != SSTPartAbility.SST_Ability.NONE || bottom.gameObject.GetComponent<BladePartSwitch>() != null) {
          bottomPartSelector.SetSST(true);
        }
        else {
          bottomPartSelector.SetSST(false);
        }
        bottomPartSelector.SetIsSlingShock(bottom.IsSlingShock);
        bottomPartSelector.SetIsRipFire(bottom.RipFire);
      }

      middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName, model.CurrentBlade.middle.AliasName, model.CurrentBlade.middle.Level);
      bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName, model.CurrentBlade.bottom.AliasName, model.CurrentBlade.bottom.Level);

      ripFireUI.UpdateParts(model.CurrentBlade.middle, model.CurrentBlade.bottom);
    }

    LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
    DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
    DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
  }
  
  /// <summary>
  /// Maps the baseline stats' blade type onto Icons. Any type other than attack, defend or stamina,
  /// such as a new enum value, is shown as balanced. UpdateModifyIcons does the same for the
  /// modified stats and modifyIcons.
  /// </summary>
  private void UpdateTypeIcons()
  {    
    Ability.AbilityType bladeType = mCurrentBladeStats.GetBladeType();
    if (bladeType == Ability.AbilityType.ATTACK)
      Icons.SetAsAttack();
    else if (bladeType == Ability.AbilityType.DEFEND)
      Icons.SetAsDefense();
    else if (bladeType == Ability.AbilityType.STAMINA)
      Icons.SetAsStamina();
    else 
      Icons.SetAsBalanced();
  }
  
  private void UpdateModifyIcons()
  {    
    Ability.AbilityType bladeType = mModifiedBladeStats.GetBladeType();
    if (bladeType == Ability.AbilityType.ATTACK)
      modifyIcons.SetAsAttack();
    else if (bladeType == Ability.AbilityType.DEFEND)
      modifyIcons.SetAsDefense();
    else if (bladeType == Ability.AbilityType.STAMINA)
      modifyIcons.SetAsStamina();
    else 
      modifyIcons.SetAsBalanced();    
  }
  
  private static Dictionary<string, int> app;
}
