// Stands in for the Unity engine's MonoBehaviour: the base of script components. The message methods
// (Awake, Start, Update, OnEnable, ...) are found on the game's classes by name; none is declared here.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledState;
        internal List<Coroutine> m_Coroutines;

        /// <summary>Runs the routine up to its first yield now, then on later frames (see EngineHost).</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }
    }
}
