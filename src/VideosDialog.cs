using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The videos screen: the list of videos (VideoIds, with their lengths in VideoSeconds), each marked
/// new until it is opened and watched once it has played to its end. An opened video plays on
/// VideoScreen; nothing is drawn, the time just runs until its length or until it is closed.
/// Leaves through VideosState.
/// </summary>
public class VideosDialog : DialogController
{
    public Text VideosText;
    public GameObject VideoScreen;
    public string[] VideoIds;
    public float[] VideoSeconds;

    private int mPlaying = -1;
    private float mSecondsWatched;

    public override void Enter()
    {
        base.Enter();

        VideoScreen.SetActive(false);
        Refresh();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnOpenVideo(int index)
    {
        string videoId = VideoIds[index];
        mPlaying = index;
        mSecondsWatched = 0f;

        AnalyticsManager.Instance.RecordVideoClick(videoId);
        PlayerSaveDataManager.Instance.FlagLoadedVideo(videoId);
        Refresh();
        VideoScreen.SetActive(true);
    }

    /// <summary>
    /// Stops the video playing; one played to its end counts as watched.
    /// </summary>
    public void OnCloseVideo()
    {
        if (mPlaying < 0)
        {
            return;
        }

        string videoId = VideoIds[mPlaying];
        if (mSecondsWatched >= VideoSeconds[mPlaying])
        {
            PlayerSaveDataManager.Instance.FlagWatchedVideo(videoId);
        }
        AnalyticsManager.Instance.RecordVideoWatchTime(videoId, false, (int)mSecondsWatched);

        mPlaying = -1;
        VideoScreen.SetActive(false);
        Refresh();
    }

    private void Update()
    {
        if (mPlaying >= 0)
        {
            mSecondsWatched = Mathf.Min(mSecondsWatched + Time.unscaledDeltaTime, VideoSeconds[mPlaying]);
            if (mSecondsWatched >= VideoSeconds[mPlaying])
            {
                OnCloseVideo();
            }
        }
    }

    protected override void OnBack()
    {
        if (mPlaying >= 0)
        {
            OnCloseVideo();
            return;
        }

        VideosState state = GameStateManager.Instance.GetCurrentState() as VideosState;
        if (state != null)
        {
            state.GoBack();
        }
    }

    /// <summary>
    /// Shows the list and keeps NewVideosAvailable: true while a video has not been opened.
    /// </summary>
    private void Refresh()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        StringBuilder builder = new StringBuilder();
        bool newVideos = false;

        foreach (string videoId in VideoIds)
        {
            builder.Append(Translator.Instance.Token("video_" + videoId));
            if (!save.HasPlayerLoadedVideo(videoId))
            {
                newVideos = true;
                builder.Append("  " + Translator.Instance.Token("videos_new"));
            }
            else if (save.HasPlayerWatchedVideo(videoId))
            {
                builder.Append("  " + Translator.Instance.Token("videos_watched"));
            }
            builder.AppendLine();
        }

        save.NewVideosAvailable = newVideos;
        VideosText.text = builder.ToString();
    }
}
