/*
 * Fills an opponent card with the spirit thumbnail of the opponent's top part and that part's
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentContainer : MonoBehaviour {
	public SpiritIcon spiritIcon;
	public Text levelText;

	public void Load(BladeDescription opponent) {
		spiritIcon.iconName = BladeManager.Instance.GetBladeTop (opponent.Top).SpiritThumb;
		levelText.text = opponent.TopLevel.ToString ();
	}		
}
