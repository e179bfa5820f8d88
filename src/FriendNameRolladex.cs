using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of name words the add-friend panel opens to pick the first or the second word of a
/// friend's name. The picks are kept as indices into the lists given to Init; picking a word closes
/// the list and raises OnNameSelected.
/// </summary>
public class FriendNameRolladex : MonoBehaviour
{
	public enum NameEditType
	{
		FirstName,
		SecondName
	}

	public delegate void NameSelectedDelegate();
	public event NameSelectedDelegate OnNameSelected;

	public Text NameList;

	private List<string> mFirstNames;
	private List<string> mSecondNames;
	private int mFirstName;
	private int mSecondName;
	private NameEditType mEditType;

	public void Init(List<string> firstNames, List<string> secondNames)
	{
		mFirstNames = firstNames;
		mSecondNames = secondNames;
		Reset ();
	}

	/// <summary>
	/// Both picks go back to the first word of their list.
	/// </summary>
	public void Reset()
	{
		mFirstName = 0;
		mSecondName = 0;
	}

	/// <summary>
	/// Shows the words of the list being edited, one a line.
	/// </summary>
	public void Open(NameEditType type)
	{
		mEditType = type;
		List<string> names = (type == NameEditType.FirstName) ? mFirstNames : mSecondNames;
		NameList.text = string.Join ("\n", names);
		gameObject.SetActive (true);
	}

	public void Close()
	{
		gameObject.SetActive (false);
	}

	public int GetFirstName()
	{
		return mFirstName;
	}

	public int GetSecondName()
	{
		return mSecondName;
	}

	/// <summary>
	/// Called by the word the player taps, with its index in the open list.
	/// </summary>
	public void SelectName(int index)
	{
		if (mEditType == NameEditType.FirstName)
		{
			mFirstName = index;
		}
		else
		{
			mSecondName = index;
		}

		Close ();

		if (OnNameSelected != null)
		{
			OnNameSelected ();
		}
	}
}
