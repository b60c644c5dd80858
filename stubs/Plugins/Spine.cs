// Stand-in for the Spine runtime (Spine, Spine.Unity): a SkeletonGraphic whose AnimationState
// hands back a TrackEntry naming the animation set on a track. Nothing is drawn.
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public readonly string Name;

        public Animation(string name)
        {
            Name = name;
        }
    }

    public class TrackEntry
    {
        public int TrackIndex;
        public Animation Animation;
        public bool Loop;
    }

    public class AnimationState
    {
        // Replaces what the track plays.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry();
            entry.TrackIndex = trackIndex;
            entry.Animation = new Animation(animationName);
            entry.Loop = loop;
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        // Each copy of a prefab gets its own state on first use.
        [System.NonSerialized]
        private Spine.AnimationState m_State;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_State == null)
                {
                    m_State = new Spine.AnimationState();
                }
                return m_State;
            }
        }
    }
}
