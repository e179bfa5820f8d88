using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle history of the current blade slot (the one the blade room or the avatar-track results
/// show, the latter with the track's battles): one line per recorded battle, newest first, with the
/// result and the opponent's top and level. Back hides it and uncovers the screen beneath.
/// </summary>
public class BattleHistory : DialogController
{
    [SerializeField]
    private Text historyText;

    public override void Enter()
    {
        base.Enter();

        StringBuilder builder = new StringBuilder();
        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        // Over the avatar-track results, the track's battles.
        System.Collections.Generic.List<PlayerSaveDataManager.BladeBattle> battles = slot == null ? null
            : GameStateManager.Instance.GetCurrentState() is AvatarTrackResultsState ? slot.mSpiritBattles : slot.mBattles;
        if (battles != null)
        {
            foreach (PlayerSaveDataManager.BladeBattle battle in battles)
            {
                builder.Append(Translator.Instance.Token(GetResultToken(battle.Result))).Append(' ');
                builder.Append(BladeManager.Instance.GetTopPartName(battle.OpponentTop.ObjectName).ToUpper()).Append(' ');
                builder.Append(Translator.Instance.Token("common_level")).Append(' ').Append(battle.OpponentLevel).Append('\n');
            }
        }
        historyText.text = builder.ToString().TrimEnd('\n');

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    protected override void OnBack()
    {
        DialogManager.Instance.Hide("BattleHistory");
    }

    private static string GetResultToken(int result)
    {
        switch (result)
        {
            case BattleResult.Win:
            case BattleResult.WinBurst:
                return "battle_you_won";
            case BattleResult.Lose:
            case BattleResult.LoseBurst:
                return "battle_you_lost";
            default:
                return "battle_you_tied";
        }
    }
}
