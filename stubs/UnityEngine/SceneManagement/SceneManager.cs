// Stands in for the Unity engine's UnityEngine.SceneManagement: the game imports the namespace but calls
// nothing in it (the host builds the one scene), so SceneManager is empty.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
