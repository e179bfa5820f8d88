// Stands in for the Spine runtime (namespace Spine): a skeleton's tint and pose, and the animation
// state with its tracks. There is no skeleton data, so animations have no keys and last 0 seconds:
// a looping one stays current, a non-looping one ends (its track empties) on the next update.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A posed skeleton: its tint colour (r, g, b, a) and whether it is in its setup pose.</summary>
    public class Skeleton
    {
        public float r = 1f;
        public float g = 1f;
        public float b = 1f;
        public float a = 1f;

        internal bool m_InSetupPose = true;

        /// <summary>Puts the bones and slots back in the setup pose.</summary>
        public void SetToSetupPose() => m_InSetupPose = true;
    }

    /// <summary>One animation playing on a track.</summary>
    public class TrackEntry
    {
        internal TrackEntry(string animationName, bool loop)
        {
            AnimationName = animationName;
            Loop = loop;
        }

        public string AnimationName { get; private set; }
        public bool Loop { get; set; }

        /// <summary>Seconds played so far.</summary>
        public float Time { get; set; }

        /// <summary>When a non-looping entry ends: its animation's length (0, as there is no skeleton data).</summary>
        public float EndTime { get; set; }
    }

    /// <summary>The animations playing on a skeleton, one per track.</summary>
    public class AnimationState
    {
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        /// <summary>The entry playing on the track, or null when the track is empty.</summary>
        public TrackEntry GetCurrent(int trackIndex) => trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;

        internal TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
            var entry = new TrackEntry(animationName, loop);
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex < m_Tracks.Count) m_Tracks[trackIndex] = null;
        }

        /// <summary>Advances every track; a non-looping entry that has reached its end is cleared.</summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null) continue;
                float last = entry.Time;
                entry.Time += delta;
                if (!entry.Loop && last >= entry.EndTime) m_Tracks[i] = null;
            }
        }
    }
}
