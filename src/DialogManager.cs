using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides dialogs by name. A dialog with a prefab at Resources/Dialogs/&lt;name&gt; is made
/// from it (the prefab holds the dialog's own class); any other name gets a plain object with a bare
/// DialogController. Shown dialogs stay in mActiveDialogs until hidden.
/// </summary>
public class DialogManager
{
    private static DialogManager s_Instance;

    public Dictionary<string, DialogController> mActiveDialogs = new Dictionary<string, DialogController>();

    /// <summary>
    /// Active dialog names, oldest first, so the back button reaches the newest.
    /// </summary>
    private List<string> mShowOrder = new List<string>();

    public DialogManager()
    {
    }

    public static DialogManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new DialogManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Showing a dialog that is already active does nothing. `arg` is not used by any dialog.
    /// </summary>
    public void Show(string name, object arg = null, int parameter = -1)
    {
        if (mActiveDialogs.ContainsKey(name))
        {
            return;
        }

        DialogController dialog;
        GameObject prefab = Resources.Load<GameObject>("Dialogs/" + name);
        if (prefab != null)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.name = name;
            dialog = instance.GetComponent<DialogController>();
        }
        else
        {
            GameObject instance = new GameObject(name);
            dialog = instance.AddComponent<DialogController>();
        }

        dialog.Initialize(name);
        dialog.Parameter = parameter;
        mActiveDialogs[name] = dialog;
        mShowOrder.Add(name);
        dialog.Enter();
    }

    /// <summary>
    /// Hiding a dialog that is not active does nothing. The dialog leaves mActiveDialogs at once
    /// and is destroyed once it reports Exited.
    /// </summary>
    public void Hide(string name, object arg = null)
    {
        DialogController dialog;
        if (!mActiveDialogs.TryGetValue(name, out dialog))
        {
            return;
        }

        mActiveDialogs.Remove(name);
        mShowOrder.Remove(name);
        dialog.Exit(true);
    }

    public DialogController GetDialog(string name)
    {
        DialogController dialog;
        mActiveDialogs.TryGetValue(name, out dialog);
        return dialog;
    }

    /// <summary>
    /// The device's back button presses the newest back button on screen, else goes to the newest
    /// active dialog.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !BackButtonManager.Instance.Back() && mShowOrder.Count > 0)
        {
            mActiveDialogs[mShowOrder[mShowOrder.Count - 1]].Back();
        }
    }

    /// <summary>
    /// Called by a dialog's Exited.
    /// </summary>
    public void OnDialogExited(DialogController dialog, bool terminate)
    {
        if (terminate)
        {
            dialog.Terminate();
            Object.Destroy(dialog.gameObject);
        }
    }
}
