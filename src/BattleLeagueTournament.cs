using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a single-elimination bracket for 3 to 8 toy league players. The bracket is the next power
/// of two; the first players get byes, spread so that they meet first-round winners rather than each
/// other. PlayerPlacement lists everyone once the bracket is done: the champion, the final's loser,
/// the semi-final losers, then the earlier losers. The bracket is drawn as one column of names
/// per round, each pair of a column feeding the name beside it in the next.
/// </summary>
public class BattleLeagueTournament : MonoBehaviour
{
    /// <summary>
    /// Seconds the bracket stays up after each advance, so the new pairing can be read.
    /// </summary>
    [SerializeField] private float _showTime = 1.5f;

    /// <summary>
    /// The template of one round's column, copied under _bracketRoot.
    /// </summary>
    [SerializeField] private Text _columnPrefab;
    [SerializeField] private Transform _bracketRoot;

    /// <summary>
    /// Entrants of the current round in bracket order; entrants 2i and 2i+1 meet, null is a bye.
    /// </summary>
    private ProfileInfo[] mRound = new ProfileInfo[0];
    private ProfileInfo[] mWinners = new ProfileInfo[0];
    private int mCurrentMatch = -1;
    private List<List<ProfileInfo>> mLosersByRound = new List<List<ProfileInfo>>();
    private List<ProfileInfo> mPlayerPlacement = new List<ProfileInfo>();
    /// <summary>
    /// The first round's entrants, then each round's winners (filled as they are booked).
    /// </summary>
    private List<ProfileInfo[]> mBracket = new List<ProfileInfo[]>();
    private List<Text> mColumns = new List<Text>();
    private bool mIsDone;

    public bool IsDone
    {
        get { return mIsDone; }
    }

    public List<ProfileInfo> PlayerPlacement
    {
        get { return mPlayerPlacement; }
    }

    public ProfileInfo CurrentPlayer1
    {
        get { return mCurrentMatch < 0 ? null : mRound[mCurrentMatch * 2]; }
    }

    public ProfileInfo CurrentPlayer2
    {
        get { return mCurrentMatch < 0 ? null : mRound[mCurrentMatch * 2 + 1]; }
    }

    public void SetPlayers(ProfileInfo[] players)
    {
        int size = 1;
        while (size < players.Length)
        {
            size *= 2;
        }

        int pairs = size / 2;
        int byes = size - players.Length;

        // Byes take the even pairs first, then the odd ones, so that two byes meet only when there
        // is no other way.
        List<int> byePairs = new List<int>();
        for (int i = 0; i < pairs && byePairs.Count < byes; i += 2)
        {
            byePairs.Add(i);
        }
        for (int i = 1; i < pairs && byePairs.Count < byes; i += 2)
        {
            byePairs.Add(i);
        }

        mRound = new ProfileInfo[size];
        int next = 0;
        foreach (int pair in byePairs)
        {
            mRound[pair * 2] = players[next++];
        }
        for (int pair = 0; pair < pairs; ++pair)
        {
            if (!byePairs.Contains(pair))
            {
                mRound[pair * 2] = players[next++];
                mRound[pair * 2 + 1] = players[next++];
            }
        }

        mLosersByRound.Clear();
        mBracket.Clear();
        mBracket.Add(mRound);
        mPlayerPlacement.Clear();
        mIsDone = false;
        StartRound();
    }

    /// <summary>
    /// Books the winner of the current match (null before the first match) and moves on to the next
    /// pairing, or ends the bracket after the final.
    /// </summary>
    public IEnumerator AdvanceTournament(ProfileInfo winner)
    {
        if (winner != null && mCurrentMatch >= 0)
        {
            ProfileInfo loser = winner == CurrentPlayer1 ? CurrentPlayer2 : CurrentPlayer1;
            mWinners[mCurrentMatch] = winner;
            mLosersByRound[mLosersByRound.Count - 1].Add(loser);
            FindNextMatch();
        }

        ShowBracket();
        yield return new WaitForSeconds(_showTime);
    }

    /// <summary>
    /// One column per round: the first lists every entrant ("-" for a bye), the later ones the
    /// winners booked so far ("?" until the match is played).
    /// </summary>
    private void ShowBracket()
    {
        foreach (Text column in mColumns)
        {
            Destroy(column.gameObject);
        }
        mColumns.Clear();

        for (int round = 0; round < mBracket.Count; ++round)
        {
            string empty = round == 0 ? "-" : "?";
            Text column = Instantiate(_columnPrefab, _bracketRoot, false);
            column.text = string.Join("\n", System.Array.ConvertAll(mBracket[round], p => p == null ? empty : p.GetReadableName()));
            mColumns.Add(column);
        }
    }

    private void StartRound()
    {
        mWinners = new ProfileInfo[mRound.Length / 2];
        mBracket.Add(mWinners);
        mLosersByRound.Add(new List<ProfileInfo>());

        // A player with no opponent goes through at once.
        for (int i = 0; i < mWinners.Length; ++i)
        {
            if (mRound[i * 2 + 1] == null)
            {
                mWinners[i] = mRound[i * 2];
            }
            else if (mRound[i * 2] == null)
            {
                mWinners[i] = mRound[i * 2 + 1];
            }
        }

        FindNextMatch();
    }

    private void FindNextMatch()
    {
        mCurrentMatch = System.Array.FindIndex(mWinners, w => w == null);
        if (mCurrentMatch >= 0)
        {
            return;
        }

        if (mWinners.Length == 1)
        {
            Finish(mWinners[0]);
            return;
        }

        mRound = mWinners;
        StartRound();
    }

    private void Finish(ProfileInfo champion)
    {
        mIsDone = true;
        mPlayerPlacement.Clear();
        mPlayerPlacement.Add(champion);
        for (int round = mLosersByRound.Count - 1; round >= 0; --round)
        {
            mPlayerPlacement.AddRange(mLosersByRound[round]);
        }
    }
}
