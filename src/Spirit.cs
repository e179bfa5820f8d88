/*
 * Plays a spirit effect tinted with a blade's colour, run by a timed state machine. The states
 * advance Intro, Waiting, Appearing, Idle and, once TriggerAttack is called, Finishing and Done,
 * at which point IsAlive turns false. Each state's timer restarts on entry. Layout places and
 * scales the effect against the UI camera, and during Intro a bar rises into view over BAR_DROP
 * seconds. Initialization requests a slowdown from TimingManager, which is released by
 * TriggerAttack, by OnKilled, or on the first update when FromIntro is set.
 */
using UnityEngine;
using Spine.Unity;

public class Spirit : Effect
{
    public bool SwitchSide;

    private bool _isLocal = false;
    public bool IsLocal
    {
        get
        {
            return _isLocal;
        }
        set
        {
            // Tints the appear skeleton with the local blade's top UI colour, or the remote
            // blade's when not local, with alpha 0, so it stays hidden until Waiting raises alpha
            // to 1.
            _isLocal = value;
            var skeleton = AppearAnimation.skeleton;
            var bladeTop = BladeManager.Instance.GetLocalBlade().Top;
            Color color = bladeTop.UIColor1;
            if (!_isLocal)
            {
                bladeTop = BladeManager.Instance.GetRemoteBlade().Top;
                color = bladeTop.UIColor1;
            }
            color.a = 0.0f;
            skeleton.SetColor(color);
        }
    }

    public bool FromIntro = false;

    /// <summary>
    /// Without FromIntro the sequence runs 0.6 s delay, 0.3 s bar rise, 0.3 s wait and 0.25 s
    /// appearing, so the idle animation starts about 1.45 s after initialization; BAR_DROP also
    /// times the Finishing state.
    /// </summary>
    private const float INITIAL_DELAY = 0.6f;
    private const float BAR_DROP = 0.3f;
    private const float SPIRIT_DELAY = 0.3f;
    private const float SPIRIT_OVERLAP = 0.25f;

    private TimingManager.Token slowMotionToken = null;

    private enum State
    {
        Intro = 0,
        Appearing,
        Waiting,
        Idle,
        Finishing,
        Done
    }

    private float time = 0.0f;
    private State state = State.Intro;
    private bool initialized = false;
    public SkeletonAnimation FlashAnimation;
    public string FlashAnimationName = "Flash";
    public SkeletonAnimation AppearAnimation;
    public string AppearAnimationName = "Attack";
    public SkeletonAnimation IdleAnimation;
    public string IdleAnimationName = "Idle";
    public float SpiritHeight = 10.0f;
    private System.Action complete;

    protected override void OnInitialized()
    {
        // SwitchSide is cleared on every initialization, so a caller wanting the mirrored side
        // must set it afterwards; later Layout calls then pick it up.
        SwitchSide = false;
        if (!initialized)
        {
            initialized = true;
        }

        // The flash skeleton is optional, while the appear and idle skeletons are used without
        // null checks and must be assigned.
        if (FlashAnimation != null)
        {
            FlashAnimation.skeleton.SetToSetupPose();
            FlashAnimation.skeleton.a = 0.0f;
            FlashAnimation.loop = false;
        }
        AppearAnimation.skeleton.SetToSetupPose();
        AppearAnimation.skeleton.a = 0.0f;
        AppearAnimation.loop = false;
        IdleAnimation.skeleton.SetToSetupPose();
        IdleAnimation.skeleton.a = 0.0f;
        IdleAnimation.loop = false;
        SetState(State.Intro);
        Layout(0);
        OnUpdate();

        // The token is kept so the slowdown can be released in TriggerAttack or, for FromIntro, on
        // the first update; a token left from an earlier initialization is released first.
        if (slowMotionToken != null)
        {
            slowMotionToken.Dispose();
        }
        slowMotionToken = TimingManager.Instance.ModifyTime(0.05f);
    }

    /// <summary>
    /// Scale reduces to cameraHeight * 0.75 / SpiritHeight. Example: orthographic size 5,
    /// SpiritHeight 10, 1080x1920 gives scale 0.75; coverage 13.33 leaves overlap 3.33, so the
    /// extended bar sits at y = -5 + 1.67 * 0.75 = -3.75, rising to it from the margin's 0.83.
    /// </summary>
    private void Layout(float barExtension)
    {
        // The cube root makes the bar ease out: a quarter of the way through BAR_DROP gives 0.63
        // of the full rise.
        barExtension = Mathf.Pow(barExtension, 1.0f / 3);


        float width = (float)Screen.width;
        float height = (float)Screen.height;
        float aspect = width / height;
        float designAspect = 0.75f;
        float coverageFactor = aspect / designAspect;

        float cameraSize = UIManager.Instance.UICamera.orthographicSize;
        float cameraHeight = cameraSize * 2;
        float cameraWidth = cameraHeight * aspect;
        float designWidth = SpiritHeight * coverageFactor;

        float scale = cameraWidth / designWidth;

        float coverage = cameraHeight / scale;
        float overlap = Mathf.Abs(coverage - SpiritHeight);

        float shift = overlap / 2;
        float margin = overlap / 4;

        // A negative x scale mirrors the effect, and x moves from the camera's left edge to its
        // right edge so the mirrored art stays on screen.
        gameObject.transform.localScale = new Vector3((SwitchSide ? -1 : 1) * scale, scale, 1);
        gameObject.transform.localPosition = new Vector3((SwitchSide ? cameraWidth : 0) - cameraSize * aspect, -cameraSize + Mathf.Lerp(margin, shift, barExtension) * scale , 1);
    }

    /// <summary>
    /// Drops the three skeleton references, as OnKilled also does.
    /// </summary>
    public void Dereference()
    {
        FlashAnimation = null;
        IdleAnimation = null;
        AppearAnimation = null;
    }

    protected override void OnKilled()
    {
        FlashAnimation = null;
        IdleAnimation = null;
        AppearAnimation = null;
        // Killed before TriggerAttack, the slowdown is released here.
        if (slowMotionToken != null)
        {
            slowMotionToken.Dispose();
            slowMotionToken = null;
        }
    }

    private static Color SetAlpha(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    private void SetState(State newState)
    {
        // Resetting time here means every threshold below is measured from the moment the current
        // state began.
        this.state = newState;
        time = 0.0f;
    }

    protected override void OnUpdate()
    {
        time += Time.deltaTime;
        // FromIntro skips the initial delay and releases the slowdown on the first update, so in
        // that case the slowdown lasts at most one frame.
        float delay = FromIntro ? 0.0f : INITIAL_DELAY;
        if (FromIntro && slowMotionToken != null)
        {
            slowMotionToken.Dispose();
            slowMotionToken = null;
        }

        switch (state)
        {
            case State.Intro:
                if (time > delay)
                {
                    var barTime = time - delay;
                    if (barTime > BAR_DROP)
                    {
                        Layout(1);
                        SetState(State.Waiting);
                    }
                    else
                    {
                        Layout(barTime / BAR_DROP);
                    }
                }
                break;
            case State.Waiting:
                if (time > BAR_DROP)
                {
                    SetState(State.Appearing);
                    AppearAnimation.AnimationName = AppearAnimationName;
                    AppearAnimation.skeleton.a = 1.0f;
                    if (FlashAnimation != null)
                    {
                        FlashAnimation.AnimationName = FlashAnimationName;
                        FlashAnimation.skeleton.a = 1.0f;
                    }
                }
                break;
            case State.Appearing:
                if (time > SPIRIT_OVERLAP)
                {
                    SetState(State.Idle);
                    IdleAnimation.AnimationName = IdleAnimationName;
                    IdleAnimation.skeleton.a = 1.0f;
                }
                break;
            case State.Idle:
                // The appear animation does not loop, so once its track is empty it is hidden and
                // only the idle animation shows.
                if (AppearAnimation.state.GetCurrent(0) == null)
                {
                    AppearAnimation.skeleton.a = 0.0f;
                }
                break;
            case State.Finishing:
                if (time > BAR_DROP)
                {
                    SetState(State.Done);
                }
                break;
        }

        base.OnUpdate();
    }

    /// <summary>
    /// Can be called from any state; it hides the idle skeleton, drops the bar back to its start
    /// position and leaves Done BAR_DROP seconds later.
    /// </summary>
    public void TriggerAttack()
    {
        SetState(State.Finishing);
        IdleAnimation.skeleton.a = 0.0f;
        Layout(0);
        if (slowMotionToken != null)
        {
            slowMotionToken.Dispose();
            slowMotionToken = null;
        }
    }

    public override bool IsAlive()
    {
        return state != State.Done;
    }
}
