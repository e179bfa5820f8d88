// Stands in for the Unity engine's ParticleSystem: it keeps its start colour and whether it was
// stopped, and emits no particles. It counts as alive (emitting) until Stop is called; as it never
// has a particle in flight, it is dead at once after that.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] bool m_Stopped;

        /// <summary>The colour new particles start with.</summary>
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }

        /// <summary>Stops emitting; particles already in flight would play out (there are none).</summary>
        public void Stop() => m_Stopped = true;

        /// <summary>Whether it still emits or has particles in flight.</summary>
        public bool IsAlive() => !m_Stopped;
    }
}
