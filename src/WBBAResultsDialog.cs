/// <summary>
/// The WBBA results screen shown over the trophy scene. It opens and closes at once; the
/// Beymaster level-up notice hands control back through OnReturnFromBeymasterLevelUp.
/// </summary>
public class WBBAResultsDialog : DialogController
{
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// The level-up notice was closed; the results are shown again.
    /// </summary>
    public void OnReturnFromBeymasterLevelUp()
    {
        gameObject.SetActive(true);
    }
}
