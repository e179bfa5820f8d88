/*
 * Marks an item with dialog state flags and tests them for any overlap.
 */
using UnityEngine;

public class BattleLeagueItem : MonoBehaviour
{
	[SerializeField]
	[EnumFlags]
	private BattleLeagueDialog.State _state;

	public bool MatchesState(BattleLeagueDialog.State state)
	{
		return (_state & state) != 0;
	}
}
