using System;
using UnityEngine;

/// <summary>
/// Ability filter tabs of the pre-battle blade picker. A tab's button id names its filter ("all",
/// "attack", "defense", "stamina", "balanced"); a click raises OnFilterClick with that ability
/// (NONE for all) and no build-out delay.
/// </summary>
public class BladeSelectFilterNavigation : MonoBehaviour
{
	[SerializeField] private SnappyButton2[] filterButtons = new SnappyButton2[0];

	public event Action<Ability.AbilityType, float> OnFilterClick;

	public void Init() {
		foreach (SnappyButton2 button in filterButtons) {
			button.AddEventListener("click", OnButtonClick);
		}
	}

	public void Kill() {
		foreach (SnappyButton2 button in filterButtons) {
			button.RemoveEventListener("click", OnButtonClick);
		}
	}

	private void OnButtonClick(string buttonID) {
		if (OnFilterClick != null) {
			OnFilterClick(GetAbility(buttonID), 0f);
		}
	}

	private static Ability.AbilityType GetAbility(string buttonID) {
		switch (buttonID) {
		case "attack":
			return Ability.AbilityType.ATTACK;
		case "defense":
			return Ability.AbilityType.DEFEND;
		case "stamina":
			return Ability.AbilityType.STAMINA;
		case "balanced":
			return Ability.AbilityType.BALANCED;
		default:
			return Ability.AbilityType.NONE;
		}
	}
}
