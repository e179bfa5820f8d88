using System.Collections;
using UnityEngine;

/// <summary>
/// The player's profile: the two name words (each re-rolled on its NameGeneratorPanel), the profile
/// icon and its colour, the music and sound settings and whether friend requests are taken. Leaving
/// keeps the choices: the words go to SetUserName, and a player not yet registered under that name
/// is registered with the server, which completes the network name.
/// </summary>
public class PlayerProfileDialog : DialogController
{
    public NameGeneratorPanel FirstNamePanel;
    public NameGeneratorPanel SecondNamePanel;
    public UserNamePanel UserNamePanel;
    public ProfileIconController Icon;
    public Color[] IconColors;
    public GameObject MusicOnIcon;
    public GameObject SFXOnIcon;
    public AllowFriendRequestsToggle FriendRequestsToggle;

    private int mIcon;
    private Color mIconColor;
    private string mBaseName;

    public override void Enter()
    {
        base.Enter();

        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        mBaseName = save.BaseName;

        // A player with no name yet is offered two drawn words.
        if (save.HasUserName())
        {
            FirstNamePanel.SetName(save.NameTumbler1, NameGeneratorUtility.NameType.First);
            SecondNamePanel.SetName(save.NameTumbler2, NameGeneratorUtility.NameType.Second);
        }
        else
        {
            FirstNamePanel.GenerateName();
            SecondNamePanel.GenerateName();
        }
        UserNamePanel.Init();

        // With no profile yet (icon -1) the first icon and colour are offered.
        bool hasProfile = save.ProfileIcon != -1;
        mIcon = hasProfile ? save.ProfileIcon : 1;
        mIconColor = hasProfile ? save.ProfileIconColor : IconColors[0];
        Icon.Init(mIcon, mIconColor, BeymasterManager.Instance.Level);

        MusicOnIcon.SetActive(save.MusicEnabled);
        SFXOnIcon.SetActive(save.SFXEnabled);
        FriendRequestsToggle.Init();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnSelectIcon(int iconId)
    {
        if (PlayerSaveDataManager.Instance.IsPlayerIconUnlocked(iconId))
        {
            mIcon = iconId;
            Icon.Init(mIcon, mIconColor, BeymasterManager.Instance.Level);
        }
    }

    public void OnSelectColor(int colorIndex)
    {
        mIconColor = IconColors[colorIndex];
        Icon.Init(mIcon, mIconColor, BeymasterManager.Instance.Level);
    }

    /// <summary>
    /// The settings are applied at once, as Main applies the saved ones at start.
    /// </summary>
    public void OnMusicToggle()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.MusicEnabled = !save.MusicEnabled;
        MusicOnIcon.SetActive(save.MusicEnabled);
        MusicManager.Instance.Mute = !save.MusicEnabled;
        AudioManager.Instance.SetVolume(AudioCue.CueType.Music, save.MusicEnabled ? 1f : 0f);
    }

    public void OnSFXToggle()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.SFXEnabled = !save.SFXEnabled;
        SFXOnIcon.SetActive(save.SFXEnabled);
        float volume = save.SFXEnabled ? 1f : 0f;
        AmbientAudioManager.Instance.Mute = !save.SFXEnabled;
        AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, volume);
        AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, volume);
        AudioManager.Instance.SetVolume(AudioCue.CueType.UI, volume);
    }

    public void OnConfirm()
    {
        StartCoroutine(Leave());
    }

    protected override void OnBack()
    {
        OnConfirm();
    }

    private IEnumerator Leave()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.SetUserName(FirstNamePanel.Value, SecondNamePanel.Value);
        save.ProfileIcon = mIcon;
        save.ProfileIconColor = mIconColor;

        if (!save.IsRegistered() || save.BaseName != mBaseName)
        {
            yield return new DataManager.RegisterUser().Run();
        }
        FriendRequestsToggle.Save();

        PlayerProfileState state = GameStateManager.Instance.GetCurrentState() as PlayerProfileState;
        if (state != null)
        {
            state.GoBack();
        }
    }
}
