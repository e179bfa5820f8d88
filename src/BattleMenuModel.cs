/*
 * A singleton, created on first access, that holds battle-setup choices shared between menus and
 * states: the open submenu, the battle mode, the chosen challenge, both blades, the friend to
 * host, WBBA data and requirement values. Every property but Menu only stores and returns its
 * value; setting Menu also raises OnMenuChange. Nothing here resets the values, so each keeps what
 * an earlier setup wrote until it is overwritten.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleMenuModel
{
    public enum BattleMode
    {
        /// <summary>
        /// Members are numbered with NONE as -1; a field of this type holds 0, which names no
        /// member, until it is set.
        /// </summary>
        NONE               = -1,
        EXHIBITION_CUSTOM  = 1,
        EXHIBITION_RANDOM  = 2,
        EXHIBITION_RECENT  = 3,
        MULTIPLAYER_HOST   = 4,
        MULTIPLAYER_GUEST  = 5,
        MULTIPLAYER_RANDOM = 6,
        CHALLENGE          = 7,
        TRAINING           = 8,
        WBBA               = 9,
        LEAGUE_EXHIBITION  = 10,
		LEAGUE_CHALLENGED  = 11,
        LEAGUE_CHALLENGER = 12,
    }

    public enum MenuType
    {
        /// <summary>
        /// As with BattleMode, 0 names no member, so _menu reads as an unnamed value until first
        /// set.
        /// </summary>
        MENU_NONE               = -1,
        MENU_MAIN               = 1,
        MENU_EXHIBITION         = 2,
        MENU_HEAD_TO_HEAD       = 3,
        MENU_CHALLENGES         = 4,
        MENU_TRAINING           = 5,
        MENU_WBBA               = 6,
        MENU_WBBA_OVERVIEW      = 7,
        MENU_MULTIPLAYER_LOUNGE = 8,
    }

    private MenuType _menu;
    private BattleMode _mode;

    public event System.Action<MenuType> OnMenuChange;


    private Tournament _selectedChallenge;

    private BladeDescription _playerBladeDescription;
    private BladeDescription _opponentBladeDescription;
    private string _friendUsername;

    private Ability.AbilityType _abilityTypeRequirement;
    private int _levelRequirement;
    private string _requiredBlade;
    private bool _isWbbaMatch;
    private ProfileInfo _wbbaOpponentProfile;
    private TournamentManager.RestrictionType _challengeRestrictionType;
    private WBBATournamentType _wbbaTournamentType;
    private Image _arenaTint;

    private static BattleMenuModel _instance = null;

    public static BattleMenuModel Instance
    {
        get
        {
            // The instance is built on the first call and the same one is returned afterwards.
            if (_instance == null)
            {
                _instance = new BattleMenuModel();
            }
            return _instance;
        }
    }
    
    public MenuType Menu
    {
        get
        {
            return _menu;
        }
        set
        {
            _menu = value;
            // The event fires even when the new value equals the old one.
            if (OnMenuChange != null)
            {
                OnMenuChange(_menu);
            }
        }
    }

    public Image ArenaTint
    {
        get
        {
            return _arenaTint;
        }
        set
        {
            _arenaTint = value;
        }
    }

    /// <summary>
    /// Works through the singleton's ArenaTint rather than this object's, so it must be set
    /// beforehand or a NullReferenceException is thrown; the object is switched off and on around
    /// the color change.
    /// </summary>
    public void ChangeArena(Color tint)
    {
        Instance.ArenaTint.gameObject.SetActive(false);
        Instance.ArenaTint.color = tint;
        Instance.ArenaTint.gameObject.SetActive(true);
    }

    public BattleMode Mode
    {
        get
        {
            return _mode;
        }
        set
        {
            _mode = value;
        }
    }

    public Tournament SelectedChallenge
    {
        get
        {
            return _selectedChallenge;
        }
        set
        {
            _selectedChallenge = value;
        }
    }

    public WBBATournamentType WBBASelectedTournament
    {
        get
        {
            return _wbbaTournamentType;
        }
        set
        {
            _wbbaTournamentType = value;
        }
    }

    public bool IsWbbaMatch
    {
        get
        {
            return _isWbbaMatch;
        }
        set
        {
            _isWbbaMatch = value;
        }
    }

    public ProfileInfo WBBAOpponentProfile
    {
        get
        {
            return _wbbaOpponentProfile;
        }
        set
        {
            _wbbaOpponentProfile = value;
        }
    }

    public BladeDescription PlayerBladeDescription
    {
        get
        {
            return _playerBladeDescription;
        }
        set
        {
            _playerBladeDescription = value;
        }
    }

    public BladeDescription OpponentBladeDescription
    {
        get
        {
            return _opponentBladeDescription;
        }
        set
        {
            _opponentBladeDescription = value;
        }
    }

    /// <summary>
    /// Set by the friend menu when a friend is challenged, together with MULTIPLAYER_HOST mode.
    /// </summary>
    public string FriendUsername
    {
        get
        {
            return _friendUsername;
        }
        set
        {
            _friendUsername = value;
        }
    }

    public Ability.AbilityType AbilityTypeRequirement
    {
        get
        {
            return _abilityTypeRequirement;
        }
        set
        {
            _abilityTypeRequirement = value;
        }
    }

    public int LevelRequirement
    {
        get
        {
            return _levelRequirement;
        }
        set
        {
            _levelRequirement = value;
        }
    }

    public string RequiredBlade
    {
        get
        {
            return _requiredBlade;
        }
        set
        {
            _requiredBlade = value;
        }
    }

    public TournamentManager.RestrictionType ChallengeRestrictionType
    {
        get
        {
            return _challengeRestrictionType;
        }
        set
        {
            _challengeRestrictionType = value;
        }
    }
}
