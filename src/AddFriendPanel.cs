/*
 * Runs a friend-request form: the player picks a first and second name from a rolladex and types a
 * numeric player ID, and the panel turns these into the key that identifies a player. Open resets
 * the inputs and subscribes to rolladex selections; Close unsubscribes and raises
 * OnAddFriendPanelClose. Confirm checks the ID and starts a coroutine. The coroutine turns away
 * the player's own key or an existing friend without any request; otherwise it sends the request
 * and picks a result prompt. While a prompt shows, the input Panel is hidden; closing an error
 * prompt brings it back, and closing the success prompt closes the whole panel.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AddFriendPanel : MonoBehaviour
{
	public delegate void AddFriendPanelCloseDelegate();
	public event AddFriendPanelCloseDelegate OnAddFriendPanelClose;

	public Text FirstName;
	public Text SecondName;
	public FriendNameRolladex NameRolladex;
	public InputField PlayerIdInput;
	public InputField NicknameInput;
	public Text GeneratedName;
	public PromptController InviteSent;
	public PromptController IdNotFound;
	public PromptController InviteDeclined;
	public GameObject Panel;

	public void Init()
	{
		NameRolladex.Init (NameGeneratorUtility.FirstNameList, NameGeneratorUtility.SecondNameList);

		// Integer-only input lets int.Parse read the ID. Text that is no int (empty, a lone minus
		// sign, too many digits) is rejected in Confirm.
		PlayerIdInput.contentType = InputField.ContentType.IntegerNumber;
	}

	public void Open()
	{
		PlayerIdInput.placeholder.gameObject.SetActive(true);
		PlayerIdInput.text = "";

		NicknameInput.placeholder.gameObject.SetActive (true);
		NicknameInput.text = "";

		NameRolladex.Reset ();

		NameRolladex.Close ();
		// Paired with the removal in Close; from here on, OnNameChange refreshes the labels
		// whenever a name is picked.
		NameRolladex.OnNameSelected += OnNameChange;

		FirstName.text = NameGeneratorUtility.GetFirstName (NameRolladex.GetFirstName ());
		SecondName.text = NameGeneratorUtility.GetSecondName (NameRolladex.GetSecondName ());
		GeneratedName.text = FirstName.text + SecondName.text;

		InviteSent.Close ();
		IdNotFound.Close ();
		InviteDeclined.Close ();
		Panel.SetActive (true);

		// Undoes the red placeholder that Confirm sets after an invalid ID.
		PlayerIdInput.placeholder.color = Color.white;

		gameObject.SetActive (true);
	}

	public void Close()
	{
		gameObject.SetActive (false);
		NameRolladex.OnNameSelected -= OnNameChange;
		
		if (OnAddFriendPanelClose != null)
		{
			OnAddFriendPanelClose();
		}
	}

	public void Confirm()
	{
		int playerID;
		// If parsing fails, the field is cleared and the placeholder turns red, and no request
		// starts.
		if (!int.TryParse (PlayerIdInput.text, out playerID))
		{
			PlayerIdInput.text = "";
			PlayerIdInput.placeholder.color = Color.red;
		}
		else
		{
			StartCoroutine (CheckIDConfirmation ());
		}
	}

	private IEnumerator CheckIDConfirmation()
	{
		int firstName = NameRolladex.GetFirstName ();
		int secondName = NameRolladex.GetSecondName ();
		int playerID = int.Parse (PlayerIdInput.text.ToString (CultureInfo.InvariantCulture));

		// Packs the first name index into the low 16 bits and the second above them, then appends
		// the ID. For example, first 3, second 5 and ID 42 give 3 | 327680 = 327683, so the key is
		// "327683#42". The two indices stay apart only while the first is below 65536.
		string friendCookie = "" + (firstName | (secondName << 16)) + "#" + playerID;
		// Readable form used only in prompt text: both name parts and the ID joined with no
		// separators.
		string playerName =  NameGeneratorUtility.GetFirstName(firstName) + NameGeneratorUtility.GetSecondName(secondName) + playerID;

		// Uses the same key form as the local network user name, so a match means the player
		// entered their own ID.
		if(friendCookie == PlayerSaveDataManager.Instance.NetworkUserName)
		{
			string headline = Translator.Instance.Token("add_friend_yourself_error_headline");
			string paragraph = Translator.Instance.Token("add_friend_yourself_error_paragraph");

			IdNotFound.Init(headline, paragraph);
			IdNotFound.Open();
			// OnIdNotFoundClose removes itself and shows Panel again, so the player can edit the
			// entry and retry.
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);
			Panel.SetActive (false);

			yield break;
		}
		else if (PlayerSaveDataManager.Instance.Friends.Any(f => f.UserName == friendCookie))
		{
			string headline = Translator.Instance.Token("add_friend_duplicate_error_headline");
			string paragraph = Translator.Instance.Token("add_friend_duplicate_error_paragraph");
			paragraph = paragraph.Replace("#player_name", "'" + playerName + "'");

			IdNotFound.Init (headline, paragraph);
			IdNotFound.Open ();
			IdNotFound.AddEventListener ("close", OnIdNotFoundClose);
			Panel.SetActive (false);

			yield break;
		}

		var addFriend = DataManager.Instance.RequestFriend (friendCookie, NicknameInput.text, false);
		// Waits for the request to finish before FriendFound, Error and InviteNotAllowed are read.
		yield return addFriend.Run ();

		if (!addFriend.FriendFound || addFriend.Error)
		{
			string headline = Translator.Instance.Token("friend_not_found_headline");
			string paragraph = Translator.Instance.Token("friend_not_found_paragraph");
			paragraph = paragraph.Replace ("#friend", "'" + playerName + "'");

			IdNotFound.Init (headline, paragraph);
			IdNotFound.Open ();
			IdNotFound.AddEventListener ("close", OnIdNotFoundClose);
		}
		else if (addFriend.InviteNotAllowed)
		{
			// A refused invite reuses the IdNotFound prompt, so closing it returns to the form
			// like the other errors.
			string headline = Translator.Instance.Token("friend_request_declined_headline");
			string paragraph = Translator.Instance.Token("friend_request_declined_paragraph");
			paragraph = paragraph.Replace("#player_name", "'" + playerName + "'");

			IdNotFound.Init(headline, paragraph);
			IdNotFound.Open();
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);
		}
		else
		{
			string headline = Translator.Instance.Token("friend_invite_sent_headline");
			string paragraph = Translator.Instance.Token("friend_invite_sent_paragraph");
			// The expiry text is a fixed three followed by the translated day unit.
			string countdown = "3 " + Translator.Instance.Token("store_countdown_days");
			paragraph = paragraph.Replace ("#friend", "'" + playerName + "'");
			paragraph = paragraph.Replace("#time", countdown);

			InviteSent.Init (headline, paragraph);
			InviteSent.Open ();
			// Closing this prompt closes the whole panel through OnInviteSentClose.
			InviteSent.AddEventListener ("close", OnInviteSentClose);

			AnalyticsManager.Instance.RecordFriendRequestSent();
		}

		// Reached after all three request outcomes; the form stays hidden until the shown prompt
		// is closed.
		Panel.SetActive (false);
	}

	public void Cancel()
	{
		Close ();
	}

	public void OnFirstNameClick()
	{
		NameRolladex.Open (FriendNameRolladex.NameEditType.FirstName);
	}

	public void OnSecondNameClick()
	{
		NameRolladex.Open (FriendNameRolladex.NameEditType.SecondName);
	}

	public void OnIDEditComplete()
	{
		// Refreshes the preview so it includes the edited ID.
		OnNameChange ();
	}

	public void OnNicknameChange()
	{
		string newUppercase = NicknameInput.text.ToUpper();
		NicknameInput.text = newUppercase;
	}

	private void OnNameChange()
	{
		string firstName = NameGeneratorUtility.GetFirstName (NameRolladex.GetFirstName ());
		string secondName = NameGeneratorUtility.GetSecondName (NameRolladex.GetSecondName ());

		FirstName.text = firstName;
		SecondName.text = secondName;
		// Unlike the preview set in Open, this one ends with the typed ID.
		GeneratedName.text = firstName + secondName + PlayerIdInput.text;
	}

	private void OnInviteSentClose()
	{
		InviteSent.RemoveEventListener ("close", OnInviteSentClose);
		Close ();
	}

	private void OnIdNotFoundClose()
	{
		IdNotFound.RemoveEventListener ("close", OnIdNotFoundClose);
		Panel.SetActive (true);
	}
}
