/*
 * Battle-mode selection menu that initialises its training, multiplayer and tournament buttons,
 * hides all three coming-soon markers, and opens or closes by toggling its own game object.
 */
using UnityEngine;

public class BattleModeSelectMenu : MonoBehaviour
{
	[SerializeField] private SnappyButton training;
	[SerializeField] private SnappyButton multiplayer;
	[SerializeField] private SnappyButton tournament;
	[SerializeField] private GameObject comingSoonTraining;
	[SerializeField] private GameObject comingSoonMultiplayer;
	[SerializeField] private GameObject comingSoonTournament;

	public void Init() {
		training.Init();
		multiplayer.Init();
		tournament.Init();
		
		comingSoonTraining.SetActive(false);
		comingSoonMultiplayer.SetActive(false);
		comingSoonTournament.SetActive(false);
			
	}
	
	public void Open() {
		gameObject.SetActive(true);
	}
	
	public void Close() {
		 gameObject.SetActive(false);
	}
}
