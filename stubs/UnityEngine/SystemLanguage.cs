// Stands in for the Unity engine's SystemLanguage: the device language the engine reports (its value);
// only English, the one Application.systemLanguage gives here.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
    }
}
