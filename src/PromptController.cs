using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message prompt with a headline and a paragraph. Closing an open prompt dispatches "close".
/// </summary>
public class PromptController : MonoBehaviour
{
    [SerializeField]
    private Text headline;

    [SerializeField]
    private Text paragraph;

    private EventDispatcher mDispatch = new EventDispatcher();
    private bool mOpen;

    public void Init(string headlineText, string paragraphText)
    {
        headline.text = headlineText;
        paragraph.text = paragraphText;
    }

    public void Open()
    {
        mOpen = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The prompt's close button calls this too.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        if (mOpen)
        {
            mOpen = false;
            mDispatch.DispatchEvent("close");
        }
    }

    public void AddEventListener(string type, System.Action listener)
    {
        mDispatch.AddEventListener(type, listener);
    }

    public void RemoveEventListener(string type, System.Action listener)
    {
        mDispatch.RemoveEventListener(type, listener);
    }
}
