// Stands in for the Unity engine's UnityEngine.Networking.NetworkSystem: the game imports the namespace
// but uses nothing in it, so it holds only the engine's message without content.
namespace UnityEngine.Networking.NetworkSystem
{
    /// <summary>A UNET message that carries nothing.</summary>
    public class EmptyMessage
    {
    }
}
