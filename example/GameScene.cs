using System.Globalization;
using UnityEngine;

/// <summary>
/// The engine's part of the start: builds the game's one scene, its main camera (the battle view,
/// which CameraManager moves) and the object that holds the scene components (GameTuningValues,
/// ChatServer, Main), and steps its frames.
/// </summary>
public static class GameScene
{
    public const float FrameTime = 1f / 60f;

    public static GameObject Build()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject scene = new GameObject("Main");
        scene.AddComponent<GameTuningValues>();
        scene.AddComponent<ChatServer>();
        scene.AddComponent<Main>();
        return scene;
    }

    /// <summary>
    /// A developer tool's object, as its tool scene holds it: NoiseTest on a quad, CubeMapRenderer
    /// or BladeRenderSheet (with its holder and name texts) on a camera, TestSpiritDialog shown, or
    /// none for BladeSelectorDialog, whose state shows it once the switch is taken on a later frame.
    /// </summary>
    public static GameObject BuildTool(string name)
    {
        if (name == "BladeSelectorDialog")
        {
            GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR);
            return null;
        }
        if (name == "TestSpiritDialog")
        {
            DialogManager.Instance.Show(name);
            return DialogManager.Instance.GetDialog(name).gameObject;
        }
        GameObject tool = new GameObject(name);
        if (name == "NoiseTest")
        {
            tool.AddComponent<MeshRenderer>();
            NoiseTest noise = tool.AddComponent<NoiseTest>();
            noise.pixWidth = noise.pixHeight = 32;
            noise.scale = 0.1f;
            return tool;
        }
        tool.AddComponent<Camera>();
        if (name == "CubeMapRenderer")
        {
            tool.AddComponent<CubeMapRenderer>();
            return tool;
        }
        new GameObject("Holder").transform.SetParent(tool.transform);
        BladeRenderSheet sheet = tool.AddComponent<BladeRenderSheet>();
        sheet.canvas = new GameObject("Canvas").AddComponent<Canvas>();
        sheet.canvas.transform.SetParent(tool.transform);
        sheet.fullText = new GameObject("FullText").AddComponent<UnityEngine.UI.Text>();
        sheet.topText = new GameObject("TopText").AddComponent<UnityEngine.UI.Text>();
        sheet.closeupResolution = 64;
        return tool;
    }
}

/// <summary>
/// dotnet run --project example [seconds of game time, default 5] [tool]: starts the game and prints
/// its log; a developer tool's name (NoiseTest, CubeMapRenderer, BladeRenderSheet, TestSpiritDialog,
/// BladeSelectorDialog) adds that tool's object, and R is pressed as the render sheet waits for it.
/// </summary>
public static class ExampleStart
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
        GameScene.Build();
        if (args.Length > 1)
        {
            // The tool joins once the game has started (the first frame).
            EngineHost.Step(GameScene.FrameTime);
            GameScene.BuildTool(args[1]);
            Input.PressKey(KeyCode.R);
        }
        EngineHost.Run(seconds, GameScene.FrameTime);
        Debug.Log("Ran " + seconds + " s of game time; state " + GameStateManager.Instance.GetCurrentState());
    }
}
