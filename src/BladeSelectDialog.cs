/*
 * Shows the player's saved blade slots as a scrollable grid, lets the player pick one, and passes
 * that pick to the active game state or battle mode. Enter spawns a separate avatar scene, hooks
 * up the filter bar and starts LoadBlades. LoadBlades waits a frame, builds one panel per slot in
 * a five-column grid, animates the list open and only then calls Entered. OnPanelClick keeps the
 * chosen slot index, its description, the avatar and the select button in step. FilterBlades lays
 * out the matching panels again without rebuilding them, OnSelectBlade saves the pick and branches
 * on BattleMenuModel's mode, and Exit undoes the hookups and destroys what Enter created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BladeSelectDialog : DialogController 
{
    public BladeSelectFilterNavigation FilterNavigation;
    public ScrollRect BladeScrollRect;
    public RectTransform BladeContainer;
    public RectTransform BladeListRect;
    public GameObject BladeSelectPanelPrefab;
    public RectTransform ScreenRect;
    public SlidePanel SelectButtonSlide;
    public Text NoBladesText;

    BladeSelectAvatarScene avatarScene;
    List<PlayerSaveDataManager.BladeSlot> bladeSlots;
    List<string> spiritList;
    List<BladeSelectPanel> panels;
    /// <summary>
    /// -1 means nothing has been picked yet; OnPanelClick skips its click sound while it holds that
    /// value, so the automatic first pick is silent.
    /// </summary>
    int selectedBladeId = -1;
    BladeDescription selectedBladeDescription;
    /// <summary>
    /// Stays false while the list's open animation runs, so Update does not fight the animation
    /// over the list size.
    /// </summary>
    bool buildOutComplete = false;

    public override void Enter()
    {
        base.Enter();

        // The avatar scene is loaded as its own object from Resources, not as a child of this
        // dialog, so Exit has to destroy it explicitly.
        GameObject sceneContainer = Instantiate(Resources.Load("Scenes/SelectBladeAvatarScene")) as GameObject;
        sceneContainer.layer = SortingLayer.GetLayerValueFromName("AvatarScene");
        avatarScene= sceneContainer.GetComponent<BladeSelectAvatarScene>();

        FilterNavigation.Init();
        FilterNavigation.OnFilterClick += FilterBlades;

        // Closing the select button at once and then opening it makes it slide in from its closed
        // position on every entry.
        SelectButtonSlide.Init(0, 0, -44, -344);
        SelectButtonSlide.Close(0, 0, false);
        SelectButtonSlide.Open(1f, 0f);

        NoBladesText.gameObject.SetActive(false);
        // Panels are built in a coroutine, so Entered is only signalled once LoadBlades finishes.
        StartCoroutine(LoadBlades());

        // Parameter 1 marks the RC path; Exit unsubscribes under the same test, and LoadBlades
        // passes the same flag on to the thumbnail calls.
        if (Parameter == 1)
        {
            RCBladeController.Instance.OnDisconnect += OnDisconnect;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 250, true);
    }

    void OnDisconnect (object sender, System.EventArgs e) 
    {
        // The cast assumes an RCSelectState is active, which holds because the handler is only
        // attached when Parameter is 1.
        BaseState currentState = GameStateManager.Instance.GetCurrentState();
        ((RCSelectState)currentState).GoBack();
    }

    public override void Exit(bool terminate)
    {
        // The unsubscribe uses the same Parameter test as the subscribe in Enter, so the two stay
        // paired.
        if (Parameter == 1)
        {
            RCBladeController.Instance.OnDisconnect -= OnDisconnect;
        }

        base.Exit(terminate);

        // Panels are unhooked and destroyed before the avatar scene is removed.
        ClearBlades();
        Destroy(avatarScene.gameObject);
        avatarScene = null;

        FilterNavigation.Kill();
        FilterNavigation.OnFilterClick -= FilterBlades;

        Exited();
    }

    public void OnBackClick()
    {
        BaseState currentState = GameStateManager.Instance.GetCurrentState();

        if (currentState is BladeSelectState)
        {
            ((BladeSelectState)currentState).GoBack();
        }
        else if (currentState is RCSelectState)
        {
            // The RC link is dropped before leaving, so backing out never leaves it connected.
            RCBladeController.Instance.Disconnect();
            ((RCSelectState)currentState).GoBack();
        }
    }

    void OnBuiloutComplete ()
    {
        buildOutComplete = true;
    }

    public void Update()
    {
        if (!buildOutComplete)
        {
            return;
        }
        // After the build-out, the list is kept at 65% of the screen on every frame, so it follows
        // changes in the screen's size.
        BladeListRect.sizeDelta = new Vector2(ScreenRect.rect.width*0.65f, ScreenRect.rect.height*0.65f);
    }

    public void OnSelectBlade()
    {
        // The pick is saved before any branching, so every path below, including the RC one that
        // returns early, sees it as the current blade.
        PlayerSaveDataManager.Instance.CurrentBlade = selectedBladeId;
        PlayerSaveDataManager.Instance.SavePlayerData(false);

        BaseState currentState = GameStateManager.Instance.GetCurrentState();
        if (currentState is RCSelectState)
        {
            ((RCSelectState)currentState).Continue();
            return;
        }

        // The modes are tested as separate ifs; each test compares against a single Mode value, so
        // at most one branch runs.
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.CHALLENGE)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            // Challenge mode deducts the entry cost by passing its negative.
            PlayerSaveDataManager.Instance.ModifyPoints(-BattleMenuModel.Instance.SelectedChallenge.entryCost);
            MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
            MatchManager.Instance.StartTournament(BattleMenuModel.Instance.SelectedChallenge, 0);
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.TOURNAMENTPROGRESS, 0);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.TRAINING)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
            TrainingState.CurrentType = BattleMenuModel.Instance.AbilityTypeRequirement;
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.TRAINING, 0);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_CUSTOM)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_RANDOM)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            BladePartId topId = new BladePartId();
            BladePartId middleId = new BladePartId();
            BladePartId bottomId = new BladePartId();
            BladeManager.Instance.GetRandomParts(ref topId, ref middleId, ref bottomId);
            int topLevel = selectedBladeDescription.TopLevel;
            int middleLevel = selectedBladeDescription.MiddleLevel;
            int bottomLevel = selectedBladeDescription.BottomLevel;

            // Each of the three part levels gets its own roll: 0.9 or above adds 2 (about one roll
            // in ten), 0.75 up to 0.9 adds 1 (about three in twenty), anything lower adds nothing.
            // For example, TopLevel 3 with a roll of 0.8 becomes 4.
            float randomValue = UnityEngine.Random.value;
            if (randomValue >= 0.9f)
            {
                topLevel += 2;
            }
            else if (randomValue >= 0.75f)
            {
                topLevel += 1;
            }
            randomValue = UnityEngine.Random.value;
            if (randomValue >= 0.9f)
            {
                middleLevel += 2;
            }
            else if (randomValue >= 0.75f)
            {
                middleLevel += 1;
            }
            randomValue = UnityEngine.Random.value;
            if (randomValue >= 0.9f)
            {
                bottomLevel += 2;
            }
            else if (randomValue >= 0.75f)
            {
                bottomLevel += 1;
            }
            BattleMenuModel.Instance.OpponentBladeDescription = new BladeDescription(topId, middleId, bottomId, topLevel, middleLevel, bottomLevel);
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_RECENT)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer(false);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.MULTIPLAYER_HOST)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer(true);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.MULTIPLAYER_GUEST)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer(false);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.WBBA)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            DialogManager.Instance.Show("EnterWBBATournamentDialog", null, -1);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_EXHIBITION)
        {
            int topLevel = selectedBladeDescription.TopLevel;
            int opponentLevel = 0;
            // The opponent level comes from the player's top level, clamped per difficulty. For
            // example, top level 1 gives 1 on EASY, 2 on MEDIUM and 3 on HARD, and top level 6 on
            // HARD gives 6. Any other difficulty leaves it at 0.
            switch(MatchManager.Instance.GetWBBAOpponentDifficulty())
            {
                case WBBATournamentManager.WBBAOpponentDifficulty.EASY:
                    opponentLevel = Mathf.Clamp(topLevel - 1, 1, 5);
                    break;
                case WBBATournamentManager.WBBAOpponentDifficulty.MEDIUM:
                    opponentLevel = Mathf.Clamp(topLevel, 2, 5);
                    break;
                case WBBATournamentManager.WBBAOpponentDifficulty.HARD:
                    opponentLevel = Mathf.Clamp(topLevel + 1, 3, 6);
                    break;
            }
            // The existing opponent description is changed in place, and all three parts are set
            // to the same level.
            BattleMenuModel.Instance.OpponentBladeDescription.TopLevel = opponentLevel;
            BattleMenuModel.Instance.OpponentBladeDescription.MiddleLevel = opponentLevel;
            BattleMenuModel.Instance.OpponentBladeDescription.BottomLevel = opponentLevel;
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleLeagueExhibition();
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER)
        {
            // The league challenger first sends the battle request to the named friend in the
            // current arena, then moves on like any other multiplayer pick.
            ChatServer.Instance.RequestLeagueBattle(BattleMenuModel.Instance.FriendUsername, ArenaManager.Instance.GetCurrentArenaId());
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer(false);
        }
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGED)
        {
            BattleMenuModel.Instance.PlayerBladeDescription = selectedBladeDescription;
            ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer(false);
        }
    }

    IEnumerator LoadBlades ()
    {
        // The grid is built only after the end of the first frame, and ScreenRect's size is read
        // after that wait.
        yield return new WaitForEndOfFrame();
        BladeThumbManager.Instance.SyncSlotThumbs(Parameter == 1);
        bladeSlots = PlayerSaveDataManager.Instance.mBladeSlots;

        // Five 116-wide columns fit into 65% of the screen width, and the spare width is split
        // into six equal gaps: one on each side and four between columns. For example, a 1280-wide
        // screen gives 832 - 580 = 252 spare and a spacing of 42.
        float screenWindth = ScreenRect.rect.width;
        float panelWidth = 116;
        float panelHeight = 150;
        float totalPanelWidth = panelWidth * 5;
        float containerWidth = screenWindth * 0.65f;
        float excessSpace = containerWidth - totalPanelWidth;
        float spacing = excessSpace / (5 + 1);
        
        int columnCount = 0;
        int rowCount = 0;
        float containerHeight = 0;

        panels = new List<BladeSelectPanel>();
        for (int i = 0; i < bladeSlots.Count; i++)
        {
            GameObject panelContainer = Instantiate(BladeSelectPanelPrefab);
            BladeSelectPanel panel = panelContainer.GetComponent<BladeSelectPanel>();
            panel.Init(bladeSlots[i], BladeThumbManager.Instance.LoadSlotThumb(bladeSlots[i], Parameter == 1));
            panel.OnPanelClick += OnPanelClick;
           
            panelContainer.transform.SetParent(BladeContainer);
            // Panels step right by one panel width plus one gap per column and down the same way
            // per row. With spacing 42, column 2 sits at x = 42 + 2 * 158 = 358, and row 1 at y =
            // -42 - 192 = -234.
            float panelX = spacing + (panelWidth * columnCount) + (spacing * columnCount);
            float panelY = -spacing + (-panelHeight * rowCount) + (-spacing * rowCount);
            panelContainer.transform.localPosition = new Vector3(panelX, panelY, 0);
            // Each panel starts 1000 units below its slot and slides up, starting 0.025 s later
            // than the one before it, after a shared 0.5 s delay.
            panelContainer.AnimateUIPositionTo(new Vector2(panelX, panelY), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(panelX, panelY-1000), (i * 0.025f) + 0.5f);

            panelContainer.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            columnCount += 1;
            if (columnCount == 5)
            {
                columnCount = 0;
                rowCount += 1;
            }
            panels.Add(panel);
            // Holds the bottom edge of the last panel plus one gap, as a negative value. One row
            // with spacing 42 gives -234, so the container becomes 234 high.
            containerHeight = panelY - panelHeight - spacing;
        }
        BladeContainer.sizeDelta = new Vector2(0, -containerHeight);

        // The automatic first selection happens while selectedBladeId is still -1, so no click
        // sound plays for it.
        OnPanelClick(GetFirstCompatiblePanel(panels));
        // In a ScrollRect, a normalized position of (1, 1) scrolls the view to the top.
        BladeScrollRect.normalizedPosition = new Vector2(1, 1);

        float screenWidth = ScreenRect.rect.width;
        float screenHeight = ScreenRect.rect.height;

        buildOutComplete = false;
        // The list grows from zero height to 65% of the screen, and OnBuiloutComplete then lets
        // Update take over its size.
        BladeListRect.gameObject.AnimateSizeTo(new Vector2(screenWidth * 0.65f, screenHeight * 0.65f), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(screenWidth*0.65f, 0), 0.5f, OnBuiloutComplete);

        Entered();
    }

    /// <summary>
    /// Every panel is hidden first, and only the matching ones are laid out and shown again. NONE
    /// matches every panel, and buildoutDelay pushes the whole slide-in back.
    /// </summary>
    void FilterBlades(Ability.AbilityType type, float buildoutDelay=0.0f)
    {
        List<BladeSelectPanel> filteredPanels = new List<BladeSelectPanel>();
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].gameObject.SetActive(false);
            if (panels[i].BladeAbility == type)
            {
                filteredPanels.Add(panels[i]);
            }
            else if (type == Ability.AbilityType.NONE)
            {
                filteredPanels.Add(panels[i]);
            }
        }

        float screenWindth = ScreenRect.rect.width;
        float panelWidth = 116;
        float panelHeight = 150;
        float totalPanelWidth = panelWidth * 5;
        float containerWidth = screenWindth * 0.65f;
        float excessSpace = containerWidth - totalPanelWidth;
        float spacing = excessSpace / (5 + 1);
        
        int columnCount = 0;
        int rowCount = 0;
        float containerHeight = 0;

        for (int i = 0; i < filteredPanels.Count; i++)
        {
            BladeSelectPanel panel = filteredPanels[i];
            float panelX = spacing + (panelWidth * columnCount) + (spacing * columnCount);
            float panelY = -spacing + (-panelHeight * rowCount) + (-spacing * rowCount);
            panel.gameObject.transform.localPosition = new Vector3(panelX, panelY, 0);
            panel.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            columnCount += 1;
            if (columnCount == 5)
            {
                columnCount = 0;
                rowCount += 1;
            }
            panel.gameObject.SetActive(true);

            AnimateAnchoredPosition aap = panel.GetComponent<AnimateAnchoredPosition>();
            if (aap != null)
            {
                // Any position animation left from an earlier layout is removed at once, before
                // the new slide-in starts.
                DestroyImmediate(aap);
            }
            panel.gameObject.AnimateUIPositionTo(new Vector2(panelX, panelY), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(panelX, panelY-1000), (i * 0.025f) + buildoutDelay);

            containerHeight = panelY - panelHeight - spacing;
        }

        // The same bottom-edge sum as in LoadBlades sets the container's height, so the scroll
        // range shrinks or grows with the number of matches.
        BladeContainer.sizeDelta = new Vector2(0, -containerHeight);

        // With no matches, the message names the filtered ability and the select button is hidden.
        // The earlier selection is kept, because OnPanelClick is not called.
        if (filteredPanels.Count == 0)
        {
            string message = Translator.Instance.Token("blade_select_no_blades");
            message = message.Replace("#ability", Ability.GetAbilityString(type));
            
            NoBladesText.text = message.ToUpper();
            NoBladesText.gameObject.SetActive(true);
            if (SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Close(0f, 0f, true);
            }
        }
        else
        {
            OnPanelClick(GetFirstCompatiblePanel(filteredPanels));
            NoBladesText.gameObject.SetActive(false);
        }

        BladeScrollRect.normalizedPosition = new Vector2(1, 1);
    }

    /// <summary>
    /// Picks in this order: the saved current blade if it is compatible, then the first compatible
    /// panel, then the first panel. If the last one is picked, OnPanelClick hides the select
    /// button.
    /// </summary>
    BladeSelectPanel GetFirstCompatiblePanel (List<BladeSelectPanel> panels)
    {
        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].BladeSlot.mIndex == PlayerSaveDataManager.Instance.CurrentBlade)
            {
                if (panels[i].IsCompatible)
                {
                    return panels[i];
                }
            }
        }
        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].IsCompatible)
            {
                return panels[i];
            }
        }
        return panels[0];
    }

    void ClearBlades ()
    {
        // Unhooks and destroys each panel, but leaves the panels list itself as it is.
        foreach (BladeSelectPanel panel in panels)
        {
            panel.OnPanelClick -= OnPanelClick;
            Destroy(panel.gameObject);
        }
    }

    void OnPanelClick (BladeSelectPanel panel)
    {
        if (selectedBladeId != -1)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Button_Small", 0, true);
        }
        foreach (BladeSelectPanel other in panels)
        {
            // Only the clicked panel is marked as selected; every other panel, hidden ones
            // included, is cleared.
            if (panel == other)
            {
                other.SetSelected(true);
            }
            else
            {
                other.SetSelected(false);
            }
        }
        selectedBladeId = panel.BladeSlot.mIndex;
        selectedBladeDescription = panel.GetBladeDescription();

        avatarScene.SetAvatar(panel.SpiritName, panel.SpiritColor);

        // The select button is only shown for a compatible blade, and it is only moved when its
        // state has to change.
        if (!panel.IsCompatible)
        {
            if (SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Close(0f, 0f, true);
            }
        }
        else
        {
            if (!SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Open(0f, 0f);
            }
        }
    }
}
