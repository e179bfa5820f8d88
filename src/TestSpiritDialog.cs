/*
 * Debug dialog that loads a spirit prefab from Resources on initialize, slides into view on enter,
 * and on each button press replaces the shown spirit with a new instance.
 */
using UnityEngine;

public class TestSpiritDialog : DialogController {    
    GameObject spirit;
    GameObject spiritInstance;

    public string spiritName = "";

    public bool invert = false;

    public override bool Initialize(string name) {
        base.Initialize(name);

        // Moved 100 units down here, and Enter's SlideUp by 100 brings it back.
        MoveBy(this.gameObject, new Vector3(0f, -100f, 0f));

        // spiritName must be set before Initialize, because the prefab is loaded once from
        // Spirits/ plus that name.
        spirit = Resources.Load<GameObject>("Spirits/"+spiritName);
        return true;
    }

    public override void Terminate() {
        base.Terminate();
    }

    public override void Enter() {
        
        base.Enter();



        SlideUp(this.gameObject, 100f, 1.0f, "EndAnimation");

        Entered();
    }

    public override void Exit(bool terminate) {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Shows a new copy of the named spirit in the dialog, from the other side when invert is set.
    /// </summary>
    public void TestTheSpiritButton() {        
        if (spiritInstance != null) {
            Destroy(spiritInstance);
        }
        spiritInstance = Instantiate(spirit);
        spiritInstance.transform.SetParent(transform, false);
        spiritInstance.GetComponent<Spirit>().SwitchSide = invert;
    }
}
