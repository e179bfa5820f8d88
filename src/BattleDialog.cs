using UnityEngine.UI;

/// <summary>
/// The battle screen. Its bars (Filler) show both blades' meters and the match score; the bars of
/// the player's spirit, layer and driver abilities and sling shock are buttons that turn on once
/// the meter is full and use the action through BattleActionManager, each counted by MatchManager.
/// Its quit button leaves the battle through the state's NextState, which calls Quit: a match left
/// before its end is recorded as forfeited.
/// </summary>
public class BattleDialog : DialogController
{
    public Button spiritButton;
    public Button layerAbilityButton;
    public Button driverAbilityButton;
    public Button slingShockButton;
    public Button quitButton;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        spiritButton.onClick.AddListener(OnSpiritClick);
        layerAbilityButton.onClick.AddListener(OnLayerAbilityClick);
        driverAbilityButton.onClick.AddListener(OnDriverAbilityClick);
        slingShockButton.onClick.AddListener(OnSlingShockClick);
        quitButton.onClick.AddListener(OnQuitClick);
        return true;
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnSpiritClick()
    {
        if (BattleActionManager.Instance.UseSpirit(BladeManager.Instance.GetLocalBlade()))
        {
            MatchManager.Instance.RecordSpiritUsage();
        }
    }

    public void OnLayerAbilityClick()
    {
        if (BattleActionManager.Instance.UseLayerAbility(BladeManager.Instance.GetLocalBlade()))
        {
            MatchManager.Instance.RecordAbilityUsage();
        }
    }

    public void OnDriverAbilityClick()
    {
        if (BattleActionManager.Instance.UseDriverAbility(BladeManager.Instance.GetLocalBlade()))
        {
            MatchManager.Instance.RecordAbilityUsage();
        }
    }

    public void OnSlingShockClick()
    {
        if (BattleActionManager.Instance.UseSlingShock(BladeManager.Instance.GetLocalBlade()))
        {
            MatchManager.Instance.RecordSlingShockUsage();
            AnalyticsManager.Instance.RecordSlingShockUsage();
        }
    }

    /// <summary>
    /// Back to the title screen.
    /// </summary>
    public void OnQuitClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO, -1);
    }

    /// <summary>
    /// Stops the AI and removes the orbs left in the arena. A match whose results would be recorded,
    /// left before it is over, counts as forfeited. An online match ends its session as the match
    /// summary does (the other device loses its opponent), and a tournament is forfeited.
    /// </summary>
    public void Quit()
    {
        AIBrain.Instance.StopMatch();
        PowerUpManager.Instance.Clear();

        BattleState battle = GameStateManager.Instance.GetCurrentState() as BattleState;
        if (battle != null && battle.RecordsResults() && !MatchManager.Instance.MatchIsOver())
        {
            MatchManager.Instance.PlayerForfeited();
        }
        if (MatchManager.Instance.IsMultiplayer())
        {
            NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
            NetworkConnectionManager.Instance.Disconnect();
        }
        if (MatchManager.Instance.GetCurrentTournament() != null)
        {
            MatchManager.Instance.StartTournament(null);
        }
    }
}
