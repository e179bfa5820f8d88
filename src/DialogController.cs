using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every dialog that DialogManager shows. The manager calls Initialize, sets Parameter and
/// calls Enter; Hide calls Exit. A dialog calls Entered once it is open and Exited once it has
/// finished closing (after any exit animation), and the manager then terminates and destroys it.
/// A bare DialogController (a dialog with no class of its own) enters and exits at once.
/// </summary>
public class DialogController : MonoBehaviour
{
    [SerializeField]
    protected PlayerPanel playerPanel;

    [SerializeField]
    protected QuickNavigation quickNavigation;

    /// <summary>
    /// The value passed to DialogManager.Show; -1 when none was given.
    /// </summary>
    public int Parameter = -1;

    private bool mIsExiting;
    private bool mTerminateOnExit;

    public bool IsExiting
    {
        get { return mIsExiting; }
    }

    public virtual bool Initialize(string name)
    {
        return true;
    }

    public virtual void Terminate()
    {
    }

    public virtual void Enter()
    {
        mIsExiting = false;
        gameObject.SetActive(true);

        if (GetType() == typeof(DialogController))
        {
            Entered();
        }
    }

    public virtual void Exit(bool terminate)
    {
        mIsExiting = true;
        mTerminateOnExit = terminate;

        if (GetType() == typeof(DialogController))
        {
            Exited();
        }
    }

    /// <summary>
    /// Marks the end of opening. Nothing waits on it, so it has no effect of its own.
    /// </summary>
    protected void Entered()
    {
    }

    /// <summary>
    /// Ends the exit begun in Exit: the dialog is hidden and handed back to DialogManager.
    /// </summary>
    protected void Exited()
    {
        if (!mIsExiting)
        {
            return;
        }

        mIsExiting = false;
        gameObject.SetActive(false);
        DialogManager.Instance.OnDialogExited(this, mTerminateOnExit);
    }

    /// <summary>
    /// The device's back button while this is the top dialog (see DialogManager.Update).
    /// </summary>
    protected virtual void OnBack()
    {
    }

    public void Back()
    {
        OnBack();
    }

    protected void MoveBy(GameObject target, Vector3 offset)
    {
        target.transform.localPosition += offset;
    }

    /// <summary>
    /// Slides `target` up by `distance` over `duration` seconds, then calls this dialog's method
    /// named `onComplete`, if it has one.
    /// </summary>
    protected void SlideUp(GameObject target, float distance, float duration, string onComplete)
    {
        StartCoroutine(SlideUpRoutine(target, distance, duration, onComplete));
    }

    private IEnumerator SlideUpRoutine(GameObject target, float distance, float duration, string onComplete)
    {
        Vector3 start = target.transform.localPosition;
        Vector3 end = start + new Vector3(0f, distance, 0f);
        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            float y = Ease.ExpoEaseOut(Mathf.Min(time, duration), start.y, distance, duration);
            target.transform.localPosition = new Vector3(start.x, y, start.z);
            yield return null;
        }
        target.transform.localPosition = end;

        MethodInfo method = GetType().GetMethod(onComplete, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
        {
            method.Invoke(this, null);
        }
    }
}
