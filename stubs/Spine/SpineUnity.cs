// Stands in for the Spine runtime's engine side (namespace Spine.Unity): SkeletonAnimation, the component
// that animates a skeleton each frame, and the SetColor extension. It draws nothing.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>A skeleton animated by an AnimationState: setting AnimationName plays it on track 0.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
        public AnimationState state = new AnimationState();

        /// <summary>Whether the animation started through AnimationName loops.</summary>
        public bool loop;

        /// <summary>
        /// The animation on track 0. Setting a new name starts it (with loop); an empty name clears the
        /// track; setting the name already set changes nothing.
        /// </summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.AnimationName;
            }
            set
            {
                TrackEntry entry = state.GetCurrent(0);
                if (entry != null && entry.AnimationName == value) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    /// <summary>The engine-side helpers on Spine's types.</summary>
    public static class SkeletonExtensions
    {
        /// <summary>Tints the whole skeleton with the colour, alpha included.</summary>
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.r = color.r;
            skeleton.g = color.g;
            skeleton.b = color.b;
            skeleton.a = color.a;
        }
    }
}
