/*
 * Drives a timed tap contest between the local and remote blades. LoadCurrentBlades builds both
 * blade models and sets _started. From then on, Update sends the local tap count as CLASH_UPDATE
 * every _updateInterval, while HandleClashMessage overwrites the opponent count from the remote
 * blade's messages. Offline, or on the server, Update ends the contest after five seconds with a
 * CLASH_OVER naming the winner. Every frame, the two meters and the orb icon reflect the score
 * difference, and HandleTap adds one to the local count per tap.
 */
using UnityEngine;
using System;

public class GrindScene : MonoBehaviour
{
    // Transforms
    [SerializeField] Transform _leftBlade;
    [SerializeField] Transform _rightBlade;

    // Meters
    [SerializeField] ClashMeter _leftMeter;
    [SerializeField] ClashMeter _rightMeter;
    [SerializeField] UnityEngine.UI.Image _leftGradient;
    [SerializeField] UnityEngine.UI.Image _rightGradient;

    // Tapping
    [SerializeField] GameObject _tapNow;
    [SerializeField] RectTransform _tapPrefab;
    [SerializeField] RectTransform _tapContainer;

    // Flare
    [SerializeField] GameObject _orbFlare;
    [SerializeField] SpriteRenderer _orbIconRenderer;
    
    // Tuning values
    [SerializeField] int _totalTaps = 30;
    [SerializeField] float _grindSpeed = 360;
    /// <summary>
    /// Seconds between CLASH_UPDATE sends while the contest runs.
    /// </summary>
    float _updateInterval = 0.125f;
    /// <summary>
    /// Seconds between automatic one-point rises of _opponentScore.
    /// </summary>
    float _tapInterval = 0.2f;

    // Gameplay
    bool _started;
    float _totalTime;
    int _yourScore;
    int _opponentScore;
    float _updateTimer;
    float _tapTimer;
    bool _wasWinning;
    Color _myColor;
    Color _opponentColor;

    // Others
    TimingManager.Token _token;

    public void LoadCurrentBlades()
    {
        _started = true;
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        LoadBlades(localBlade, remoteBlade);
        // The token is kept so that Kill can dispose it, which means Kill needs this method to
        // have run first.
        _token = TimingManager.Instance.ModifyTime(0, float.MaxValue);
        _totalTime = 0;
        _orbFlare.SetActive(false);
        _wasWinning = false;
        // Set after LoadBlades, so _opponentColor already holds the remote blade's top colour.
        // With _wasWinning false and both scores at zero, Update keeps this colour until the local
        // side leads.
        _orbIconRenderer.color = _opponentColor;
    }

    void OnEnable()
    {
        // Registering here and removing in OnDisable ties remote score updates to the scene being
        // enabled.
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.CLASH_UPDATE, new ClashUpdateMessage(), HandleClashMessage);

        // Music and ambience drop to 0.1 while the scene is enabled and are restored to 1 in
        // OnDisable.
        MusicManager.Instance.Volume = 0.1f;
        AmbientAudioManager.Instance.Volume = 0.1f;
        AudioManager.Instance.PlayCue ("Audio/Cues/LockUp_Build", 0, false);
    }

    void OnDisable()
    {
        NetworkMessageManager.Instance.UnregisterMessageHandler((int)NetworkMessageType.CLASH_UPDATE);
        MusicManager.Instance.Volume = 1f;
        AmbientAudioManager.Instance.Volume = 1f;
    }

    void HandleClashMessage(NetworkMessageBase message)
    {
        ClashUpdateMessage cuMessage = (ClashUpdateMessage)message;
        // Only messages carrying the remote blade's id change _opponentScore; messages with the
        // local blade's id are ignored.
        if (cuMessage.mPlayerId == BladeManager.Instance.GetRemoteBlade().Id)
        {
            _opponentScore = cuMessage.mValue;
        }
    }

    public void LoadBlades(BeyBlade left, BeyBlade right)
    {
        LoadBlade(left, _leftBlade, _leftGradient, _leftMeter, true);
        LoadBlade(right, _rightBlade, _rightGradient, _rightMeter, false);
    }

    void Update()
    {
        // Both blades spin about Y at _grindSpeed degrees per second, whether or not the contest
        // has started.
        _leftBlade.localEulerAngles = new Vector3(0, _leftBlade.localEulerAngles.y + _grindSpeed * Time.deltaTime, 0);
        _rightBlade.localEulerAngles = new Vector3(0, _rightBlade.localEulerAngles.y + _grindSpeed * Time.deltaTime, 0);


        // Update the clash
        if (_started)
        {
            int myBlade = BladeManager.Instance.GetLocalBlade().Id;

            _updateTimer += Time.deltaTime;
            // At 0.125 s the score goes out about eight times a second. The timer is zeroed rather
            // than reduced, so leftover time is dropped.
            if (_updateTimer > _updateInterval)
            {
                _updateTimer = 0;
                NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CLASH_UPDATE, new ClashUpdateMessage(myBlade, _yourScore), true);
            }

            _tapTimer += Time.deltaTime;
            if (_tapTimer > _tapInterval)
            {
                _tapTimer = 0;
                // This rise runs on every peer. In multiplayer, the next CLASH_UPDATE from the
                // remote blade replaces the count with the received value.
                _opponentScore++;
            }

            // Only one side decides the result: the sole player when offline, or the server in
            // multiplayer.
            bool ownsClash = !NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer();
            
            if (ownsClash)
            {
                _totalTime += Time.deltaTime;

                // Do we have a winner?
                if (_totalTime > 5)
                {
                    int oppBlade = BladeManager.Instance.GetRemoteBlade().Id;
                    // The comparison is strict, so a tie names the opponent's blade as winner; for
                    // example, 12 taps to 12 sends oppBlade.
                    NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CLASH_OVER, new ClashOverMessage(_yourScore > _opponentScore ? myBlade : oppBlade), true);
                    // Sent once: the contest ends here.
                    _started = false;
                }
            }
        }

        // Update the visuals
        float windowWidth = 5;
        // Scores are compared within a five-point window. For example, 7 to 4 gives diff 3 and
        // ratio 0.5 + 0.6*0.5 = 0.8, so the left meter fills to 0.8 and the right to 0.2. Any lead
        // of five or more fills one meter completely.
        float diff = Mathf.Clamp(_yourScore - _opponentScore, -windowWidth, windowWidth);
        float ratio = 0.5f + (diff / windowWidth) * 0.5f;
        // A tie counts as not winning, so the flare fires only when the lead crosses from one side
        // to the other.
        bool winning = _yourScore > _opponentScore;
        if (_wasWinning != winning)
        {
            _wasWinning = winning;
            // Turning the flare off and on in the same frame re-runs its enable behaviour each
            // time the leader changes.
            _orbFlare.SetActive(false);
            _orbFlare.SetActive(true);
            _orbIconRenderer.color = winning ? _myColor : _opponentColor;
        }

        _leftMeter.SetFill(ratio);
        _rightMeter.SetFill(1 - ratio);
    }
 
    public void Kill()
    {
        // Destroy takes effect at the end of the frame, so disposing the token afterwards still
        // runs. The token must exist, and only LoadCurrentBlades creates it.
        Destroy(gameObject);
        _token.Dispose();
        _token = null;
    }

    /// <summary>
    /// Builds one blade model from its three parts, stacks the parts vertically, and records the
    /// blade's UI colour.
    /// </summary>
    void LoadBlade(BeyBlade configuration, Transform container, UnityEngine.UI.Image gradient, ClashMeter meter, bool isMe)
    {
        // The parts take this scene's layer so they render along with the scene.
        var layer = gameObject.layer;

        BladePartId id = configuration.Top.GetBladePartId();
        id.VariantId = configuration.Top.CurrentVariant;
        BladeLayer bladeTop = BladeManager.Instance.GetBladeTopObj(id).GetComponent<BladeLayer>();
        Utility.SetLayer(bladeTop.transform, layer);
        // Passing false keeps each part's local position, rotation and scale, so the heights
        // computed below are in container space.
        bladeTop.transform.SetParent(container, false);
        bladeTop.gameObject.SetActive(true);

        id = configuration.Middle.GetBladePartId();
        id.VariantId = configuration.Middle.CurrentVariant;
        BladeDisk bladeMiddle = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
        Utility.SetLayer(bladeMiddle.transform, layer);
        bladeMiddle.transform.SetParent(container, false);
        bladeMiddle.gameObject.SetActive(true);

        id = configuration.Bottom.GetBladePartId();
        id.VariantId = configuration.Bottom.CurrentVariant;
        BladeDriver bladeBottom = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();
        Utility.SetLayer(bladeBottom.transform, layer);
        bladeBottom.transform.SetParent(container, false);
        bladeBottom.gameObject.SetActive(true);

        // Each bound is multiplied by the part's local Y scale to get its scaled extent.
        float drvBottom = bladeBottom.BottomBound * bladeBottom.transform.localScale.y;
        float drvTop = bladeBottom.TopBound * bladeBottom.transform.localScale.y;

        float dskBottom = bladeMiddle.BottomBound * bladeMiddle.transform.localScale.y;
        float dskTop = bladeMiddle.TopBound * bladeMiddle.transform.localScale.y;

        float lyrBottom = bladeTop.BottomBound * bladeTop.transform.localScale.y;
        float lyrTop = bladeTop.TopBound * bladeTop.transform.localScale.y;

        // Parts stack upward from the driver. Each part's bottom bound sits at the running height
        // pos, which then rises by that part's height.
        float pos = 0;

        float drvYPos = pos - drvBottom;
        pos += (drvTop - drvBottom);

        float dskYPos = pos - dskBottom;
        pos += (dskTop - dskBottom);

        float lyrYPos = pos - lyrBottom;
        // The stack is shifted down by 60% of its full height. With scale 1, a driver at
        // -0.1..0.2, a disk at 0..0.1 and a layer at -0.05..0.25 give drvYPos 0.1, dskYPos 0.3,
        // lyrYPos 0.45 and a height of 0.7. That makes middle 0.42, so the parts land at -0.32,
        // -0.12 and 0.03.
        float middle = (pos + (lyrTop - lyrBottom)) * 0.60f;

        bladeTop.transform.localPosition = new Vector3(0, lyrYPos - middle, 0);
        bladeMiddle.transform.localPosition = new Vector3(0, dskYPos - middle, 0);
        bladeBottom.transform.localPosition = new Vector3(0, drvYPos - middle, 0);

        gradient.color = bladeTop.UIColor1;
        meter.SetColor( bladeTop.UIColor1 );

        // These colours feed the orb icon in Update and in LoadCurrentBlades.
        if (isMe)
        {
            _myColor = bladeTop.UIColor1;
        }
        else
        {
            _opponentColor = bladeTop.UIColor1;
        }
    }



    public static Vector3 ScreenToCanvasPosition(Canvas canvas, Vector3 screenPosition)
	{
		// Converts screen pixels to viewport fractions; on a 1920x1080 screen, (1440, 540) becomes
		// (0.75, 0.5).
		Vector3 viewportPosition = new Vector3(screenPosition.x / Screen.width, screenPosition.y / Screen.height, 0);
		return ViewportToCanvasPosition(canvas, viewportPosition);
	}
	
	public static Vector3 ViewportToCanvasPosition(Canvas canvas, Vector3 viewportPosition)
	{
		// Moves the origin to the viewport centre and scales by the canvas sizeDelta. Continuing
		// the example, (0.75, 0.5) becomes (0.25, 0), and a sizeDelta of 1920x1080 turns that into
		// (480, 0).
		Vector3 centerBasedViewPortPosition = viewportPosition - new Vector3(0.5f, 0.5f, 0);
		RectTransform canvasRect = canvas.GetComponent<RectTransform>();
		Vector2 scale = canvasRect.sizeDelta;
		return Vector3.Scale(centerBasedViewPortPosition, scale);
	}

    public void HandleTap()
    {
        // Each tap adds a point whether or not _started is set.
        _yourScore++;

        // Turning the prompt off and on re-runs its enable behaviour on every tap.
        _tapNow.SetActive(false);
        _tapNow.SetActive(true);

        RectTransform tap = Instantiate<RectTransform>(_tapPrefab);
        tap.SetParent(_tapContainer, false);

        Vector2 localPosition;
        // Converts the mouse position into the container's local space through the canvas camera,
        // so the marker appears under the tap point.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_tapContainer, Input.mousePosition, _tapContainer.GetComponentInParent<Canvas>().worldCamera, out localPosition);
        tap.anchoredPosition = localPosition;

        // Range(0, 4) excludes 4, so cueNumber is 1 to 4, selecting LockUp_Tap01 to LockUp_Tap04.
        int cueNumber = UnityEngine.Random.Range(0, 4) + 1;
        AudioManager.Instance.PlayCue("Audio/Cues/LockUp_Tap0" + cueNumber, 0, true);
    }
}
