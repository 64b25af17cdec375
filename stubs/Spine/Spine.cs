// Stand-in for Spine's Unity runtime (SkeletonAnimation and its AnimationState); records the animations set, draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public string Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        /// <summary>
        /// Any name is accepted and only recorded, unlike Spine, which throws for an animation the
        /// skeleton lacks.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry { TrackIndex = trackIndex, Animation = animationName, Loop = loop };
        }
        public void ClearTracks() { tracks.Clear(); }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [System.NonSerialized] AnimationState state;
        public AnimationState AnimationState { get { return state ??= new AnimationState(); } }
        public void ClearState() { AnimationState.ClearTracks(); }
    }
}
