/*
 * Announces a new Beymaster level. Enter shows the player's profile icon, the translated level
 * label and the blader level name in upper case, opens the overlay and plays the level-up cue.
 * OnConfirm shows RewardUnlockDialog when the new level has an unlock. Otherwise it calls back
 * into the achievements and WBBA results dialogs when GetDialog finds them. In both cases it then
 * hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeymasterLevelUpDialog : DialogController
{
    public ProfileIconController Icon;
    public Text LevelText;
    public Text BladerNameText;
    public OverlayPanelController2 Overlay;

    public override void Enter()
    {
        base.Enter();

        // Init the icon
        Icon.Init(PlayerSaveDataManager.Instance.ProfileIcon, PlayerSaveDataManager.Instance.ProfileIconColor, BeymasterManager.Instance.Level);
        // Example: at level 7 the label is the common_level token, a space and 7.
        LevelText.text = Translator.Instance.Token("common_level") + " " + BeymasterManager.Instance.Level.ToString();
        BladerNameText.text = BeymasterManager.Instance.GetBladerLevelName().ToUpper();

        // Open the overlay
        Overlay.Open();

        // Play the cue
        AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Minor", 200, true);

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnConfirm()
    {
        // Only the unlock path opens another dialog; the other path reaches each of the two
        // dialogs only when GetDialog returns one of the expected type.
        if (BeymasterManager.Instance.IsUnlockOnLevel(BeymasterManager.Instance.Level))
        {
            DialogManager.Instance.Show("RewardUnlockDialog", null, -1);
        }
        else
        {
            AchievementsDialog achievementsDialog = DialogManager.Instance.GetDialog("AchievementsDialog") as AchievementsDialog;
            if (achievementsDialog != null)
            {
                achievementsDialog.ResortFXLayers();
            }

            WBBAResultsDialog wbbaResultsDialog = DialogManager.Instance.GetDialog("WBBAResultsDialog") as WBBAResultsDialog;
            if (wbbaResultsDialog != null)
            {
                wbbaResultsDialog.OnReturnFromBeymasterLevelUp();
            }
        }

        // This dialog hides itself only after the follow-up dialog has been shown or the callbacks
        // have run.
        DialogManager.Instance.Hide("BeymasterLevelUpDialog", null);
    }
}
