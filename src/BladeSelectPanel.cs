using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One saved blade in the pre-battle blade picker: its thumbnail, name and type, a highlight when
/// selected, and whether it meets the battle's restriction (level, blade type or spirit). A click
/// raises OnPanelClick.
/// </summary>
public class BladeSelectPanel : MonoBehaviour
{
	[SerializeField] private RawImage thumbImage;
	[SerializeField] private Text nameText;
	[SerializeField] private Text levelText;
	[SerializeField] private GameObject selectedHighlight;
	[SerializeField] private GameObject incompatibleCover;

	public event Action<BladeSelectPanel> OnPanelClick;

	private PlayerSaveDataManager.BladeSlot bladeSlot;
	private BladeDescription bladeDescription;
	private Ability.AbilityType bladeAbility;
	private bool isCompatible;
	private string spiritName;
	private Color spiritColor;

	public PlayerSaveDataManager.BladeSlot BladeSlot {
		get {
			return bladeSlot;
		}
	}

	public Ability.AbilityType BladeAbility {
		get {
			return bladeAbility;
		}
	}

	public bool IsCompatible {
		get {
			return isCompatible;
		}
	}

	public string SpiritName {
		get {
			return spiritName;
		}
	}

	public Color SpiritColor {
		get {
			return spiritColor;
		}
	}

	public void Init(PlayerSaveDataManager.BladeSlot slot, Texture2D thumb) {
		bladeSlot = slot;
		bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(slot.mIndex);
		bladeAbility = bladeDescription.GetBladeType();
		isCompatible = MeetsRestriction(bladeDescription);

		BladeLayer top = BladeManager.Instance.GetBladeTop(slot.mTop);
		spiritName = top.SpiritThumb;
		spiritColor = top.UIColor1;

		thumbImage.texture = thumb;
		nameText.text = top.PartName.ToUpper();
		levelText.text = bladeDescription.TopLevel.ToString();
		incompatibleCover.SetActive(!isCompatible);
		SetSelected(false);
	}

	public BladeDescription GetBladeDescription() {
		return bladeDescription;
	}

	public void SetSelected(bool selected) {
		selectedHighlight.SetActive(selected);
	}

	/// <summary>
	/// Panel button.
	/// </summary>
	public void OnClick() {
		if (OnPanelClick != null) {
			OnPanelClick(this);
		}
	}

	/// <summary>
	/// The battle menu's restriction, checked the way a tournament checks its own: the top's level,
	/// the blade type, or the top's part name.
	/// </summary>
	private bool MeetsRestriction(BladeDescription description) {
		BattleMenuModel model = BattleMenuModel.Instance;
		switch (model.ChallengeRestrictionType) {
		case TournamentManager.RestrictionType.Level:
			return description.TopLevel >= model.LevelRequirement;
		case TournamentManager.RestrictionType.BladeType:
			return description.GetBladeType() == model.AbilityTypeRequirement;
		case TournamentManager.RestrictionType.Spirit:
			return BladeManager.Instance.GetTopPartName(description.Top.ObjectName) == model.RequiredBlade;
		default:
			return true;
		}
	}
}
