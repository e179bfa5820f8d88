/*
 * Fills one profile card: the readable name, the icon sprite looked up by id through
 * PlayerProfileModel, and the level number. The profile's IconColor tints the icon, its backing,
 * the level text and the level backing alike.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one player's profile: readable name, icon in the player's colour and Beymaster level.
/// </summary>
public class ProfileDisplay : MonoBehaviour
{
    [SerializeField] private Text _userNameText;
    [SerializeField] private Image _profileIconBacking;
    [SerializeField] private Image _profileIcon;
    [SerializeField] private Image _beymasterLevelBacking;
    [SerializeField] private Text _beymasterLevelText;

    public void SetProfile(ProfileInfo profile)
    {
        _userNameText.text = profile.GetReadableName();

        _profileIcon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
        _profileIcon.color = profile.IconColor;
        _profileIconBacking.color = profile.IconColor;

        _beymasterLevelText.text = profile.BeymasterLevel.ToString();
        _beymasterLevelText.color = profile.IconColor;
        _beymasterLevelBacking.color = profile.IconColor;
    }
}
