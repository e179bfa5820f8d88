using UnityEngine;

/// <summary>
/// The blade-type icons of the blade room; exactly one of attack, defense, stamina or balanced
/// shows after a SetAs call, none after Reset.
/// </summary>
public class BladeRoomTypeIconGroup : MonoBehaviour
{
	[SerializeField] private GameObject attackIcon;
	[SerializeField] private GameObject defenseIcon;
	[SerializeField] private GameObject staminaIcon;
	[SerializeField] private GameObject balancedIcon;

	public void Reset() {
		Show(null);
	}

	public void SetAsAttack() {
		Show(attackIcon);
	}

	public void SetAsDefense() {
		Show(defenseIcon);
	}

	public void SetAsStamina() {
		Show(staminaIcon);
	}

	public void SetAsBalanced() {
		Show(balancedIcon);
	}

	private void Show(GameObject icon) {
		attackIcon.SetActive(icon == attackIcon);
		defenseIcon.SetActive(icon == defenseIcon);
		staminaIcon.SetActive(icon == staminaIcon);
		balancedIcon.SetActive(icon == balancedIcon);
	}
}
