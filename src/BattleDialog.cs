/// <summary>
/// The battle HUD. Its buttons use the player's blade's charged ability, spirit attack and sling
/// shock, each counted by MatchManager; Quit ends the battle's running parts as the HUD closes.
/// </summary>
public class BattleDialog : DialogController
{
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

    public void OnAbilityClick()
    {
        BeyBlade blade = BladeManager.Instance.GetLocalBlade();
        if (blade != null && blade.UseAbility())
        {
            MatchManager.Instance.RecordAbilityUsage();
        }
    }

    public void OnSpiritClick()
    {
        BeyBlade blade = BladeManager.Instance.GetLocalBlade();
        if (blade != null && blade.UseSpirit())
        {
            MatchManager.Instance.RecordSpiritUsage();
        }
    }

    public void OnSlingShockClick()
    {
        BeyBlade blade = BladeManager.Instance.GetLocalBlade();
        if (blade != null && blade.UseSlingShock())
        {
            MatchManager.Instance.RecordSlingShockUsage();
        }
    }

    /// <summary>
    /// Stops the AI and removes the orbs left in the arena.
    /// </summary>
    public void Quit()
    {
        AIBrain.Instance.StopMatch();
        PowerUpManager.Instance.Clear();
    }
}
