// Stands in for the Unity engine's Animator: it keeps the triggers set on it and plays no clips. With
// no clip to play, its current state is always played through (normalizedTime 1) and it is never in a
// transition.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;

        /// <summary>How far the state has played: the integer part is the loops done, the fraction the progress of the current one.</summary>
        public float normalizedTime => m_NormalizedTime;
    }

    public class Animator : Behaviour
    {
        // The triggers set and not yet used by a transition (there are no transitions to use them).
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        bool m_PlaybackStopped;

        public void SetTrigger(string name) => m_Triggers.Add(name);

        /// <summary>Stops playing back recorded frames.</summary>
        public void StopPlayback() => m_PlaybackStopped = true;

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_NormalizedTime = 1f };
    }
}
