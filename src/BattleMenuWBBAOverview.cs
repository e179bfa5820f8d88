using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The active WBBA run: its points and battles so far, and one panel button per opponent
/// difficulty ("easy", "medium", "hard"). A battle is marked WBBA with that difficulty and a named
/// opponent, and is fought with the blade entered (the current blade) against a random blade whose
/// level follows the difficulty as a league exhibition's opponent does.
/// </summary>
public class BattleMenuWBBAOverview : BattleMenu {

    public SnappyButton2[] PanelButtons;
    public Text PointsText;
    public Text BattlesText;

    public override void Init()
    {
        foreach (SnappyButton2 p in PanelButtons)
        {
            p.AddEventListener("click", OnPanelSelect);
        }
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        WBBATournamentData run = WBBATournamentManager.Instance.ActiveTournament;
        PointsText.text = run.Points.ToString("#,##0");
        BattlesText.text = run.BattlesPlayed + "/" + run.MaxBattles;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnPanelSelect(string id)
    {
        WBBATournamentManager.WBBAOpponentDifficulty difficulty = (WBBATournamentManager.WBBAOpponentDifficulty)System.Enum.Parse(typeof(WBBATournamentManager.WBBAOpponentDifficulty), id, true);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        BattleMenuModel model = BattleMenuModel.Instance;
        BladeDescription player = save.GetBladeDescription(save.CurrentBlade);

        int opponentLevel = 0;
        switch (difficulty)
        {
            case WBBATournamentManager.WBBAOpponentDifficulty.EASY:
                opponentLevel = Mathf.Clamp(player.TopLevel - 1, 1, 5);
                break;
            case WBBATournamentManager.WBBAOpponentDifficulty.MEDIUM:
                opponentLevel = Mathf.Clamp(player.TopLevel, 2, 5);
                break;
            case WBBATournamentManager.WBBAOpponentDifficulty.HARD:
                opponentLevel = Mathf.Clamp(player.TopLevel + 1, 3, 6);
                break;
        }
        int first, second;
        NameGeneratorUtility.GetRandomFirstName(out first);
        NameGeneratorUtility.GetRandomSecondName(out second);

        model.Mode = BattleMenuModel.BattleMode.WBBA;
        model.IsWbbaMatch = true;
        model.WBBAOpponentProfile = new ProfileInfo { Tumbler1 = (short)first, Tumbler2 = (short)second, Suffix = Random.Range(0, 1024) };
        model.PlayerBladeDescription = player;
        model.OpponentBladeDescription = BladeManager.Instance.GetRandomBlade(opponentLevel);
        MatchManager.Instance.IsWBBA = true;
        MatchManager.Instance.SetWBBAOpponentDifficulty(difficulty);
        MatchManager.Instance.SetWBBABlade(player);

        // As a tournament round starts: a new match, the player's blade for slot 0 and the opponent
        // for slot 1, once the screen is covered. The second one starts the battle intro.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            BladeManager.Instance.ClearBlades();
            AIBrain.Instance.StopMatch();
            MatchManager.Instance.NewMatch();
            MatchManager.Instance.SetLocalPlayerBladeSlot(save.CurrentBlade);
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, model.PlayerBladeDescription), true);
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, model.OpponentBladeDescription), true);
        });
    }
}
