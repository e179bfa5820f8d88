using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side of the debug blade selector: a blade's three parts at one level, shown by name. It
/// starts with random parts and builds battle blades from them.
/// </summary>
public class BladeCustomizer : MonoBehaviour
{
    public Text BladeText;
    public int Level = 1;

    private BladeDescription mDescription;

    void Start()
    {
        ChooseParts();
    }

    /// <summary>
    /// A new blade with this side's parts and the given id.
    /// </summary>
    public BeyBlade BuildBlade(int id)
    {
        ChooseParts();
        var description = new BladeDescription(mDescription.Top, mDescription.Middle, mDescription.Bottom, Level, Level, Level);
        return BladeManager.Instance.CreateBeyBlade(id, true, description);
    }

    private void ChooseParts()
    {
        if (mDescription != null)
        {
            return;
        }

        mDescription = BladeManager.Instance.GetRandomBlade(Level);
        BladeText.text = BladeManager.Instance.GetTopPartName(mDescription.Top.ObjectName) + " "
            + BladeManager.Instance.GetMiddlePartName(mDescription.Middle.ObjectName) + " "
            + BladeManager.Instance.GetBottomPartName(mDescription.Bottom.ObjectName);
    }
}
