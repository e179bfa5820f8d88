/*
 * Shows one half of a generated name, picked from NameGeneratorUtility's first or second list
 * according to nameType. The Name setter records in newName whether the text changed, and
 * GenerateName keeps drawing until it did, so a generated name always differs from the one shown.
 * Value holds the list index of the current name.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorPanel : MonoBehaviour {
	public NameGeneratorUtility.NameType nameType;

	[SerializeField]
	private Text nameText;

	private int _value;

	private string _name = string.Empty;

	private bool newName = false;

	public void GenerateName() {
		newName = false;
		switch(nameType) {
			case NameGeneratorUtility.NameType.First:
				while(!newName)
					Name = NameGeneratorUtility.GetRandomFirstName(out _value);
				break;
			case NameGeneratorUtility.NameType.Second:
				while(!newName)
					Name = NameGeneratorUtility.GetRandomSecondName(out _value);
				break;
		}
	}

	public string Name {
		get {
			return _name;
		}
		set {
			// An equal value leaves the text alone and reports no change.
			if (_name == value) {
				newName = false;
				return;
			}

			newName = true;

			nameText.gameObject.SetActive(false);
			nameText.text = value;
			nameText.gameObject.SetActive(true);
			_name = value;
		}
	}

	public void SetName(int nameIndex, NameGeneratorUtility.NameType type) {
		switch(nameType) {
			case NameGeneratorUtility.NameType.First:
				Name = NameGeneratorUtility.GetFirstName(nameIndex);
				break;
			case NameGeneratorUtility.NameType.Second:
				Name = NameGeneratorUtility.GetSecondName(nameIndex);
				break;
		}
		_value = nameIndex;
	}

	public int Value {
		get {
			return _value;
		}
	}
}
