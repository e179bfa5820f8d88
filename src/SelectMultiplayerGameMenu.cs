using UnityEngine;

/// <summary>
/// The battle-mode menu's page for choosing a kind of multiplayer game.
/// </summary>
public class SelectMultiplayerGameMenu : MonoBehaviour
{
	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
