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
}

/// <summary>
/// dotnet run --project example [seconds of game time, default 5]: starts the game and prints its log.
/// </summary>
public static class ExampleStart
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
        GameScene.Build();
        EngineHost.Run(seconds, GameScene.FrameTime);
        Debug.Log("Ran " + seconds + " s of game time; state " + GameStateManager.Instance.GetCurrentState());
    }
}
