/*
 * Shows a name and, every frame, places the two bracket objects 25 units outside each edge of the
 * name rectangle, so a width of 200 puts them at -125 and 125.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorName : MonoBehaviour {
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private RectTransform nameRect;

	[SerializeField]
	private GameObject leftBracket;
	[SerializeField]
	private GameObject rightBracket;
	
	private string _name;

	public string Name {
		get {
			return _name;
		}
		set {
			_name = value;
			nameText.text = _name;
		}
	}

	private void Update() {
		leftBracket.transform.localPosition = new Vector3(-nameRect.sizeDelta.x / 2 - 25, 0, 0);
		rightBracket.transform.localPosition = new Vector3(nameRect.sizeDelta.x / 2 + 25, 0, 0);
	}
}
