using UnityEngine;

/// <summary>
/// The battle-mode menu's page for joining another player's game. Leaving it stops the client,
/// which ends any Photon session it started.
/// </summary>
public class JoinMultiplayerGame : MonoBehaviour
{
	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void StopClient() {
		NetworkConnectionManager.Instance.Disconnect();
	}
}
