// Stand-in for Animancer: playing a ClipTransition runs a state for clip length / speed; the
// transition's named events fire when their normalized time passes, Events.OnEnd once at the end.
// A transition keeps its clip, speed and event times as serialized data. Nothing is animated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Advances a state only through the component's internal Advance. Each transition builds one
    /// event sequence lazily from its serialized name and time lists, so all states of that
    /// transition share its callbacks. Play starts a new state unless the same transition is still
    /// playing and has not ended.
    /// </summary>
    public struct AnimancerEvent
    {
        public sealed class Sequence
        {
            readonly List<string> names;
            readonly List<float> times;
            readonly Action[] callbacks;

            internal Sequence(List<string> names, List<float> times)
            {
                this.names = names;
                this.times = times;
                callbacks = new Action[names.Count];
            }

            public Action OnEnd { get; set; }

            public void AddCallback(string name, Action callback)
            {
                var index = names.IndexOf(name);
                if (index < 0) throw new ArgumentException($"No event named '{name}' in the sequence.");
                callbacks[index] += callback;
            }

            internal void Fire(float from, float to)
            {
                for (var i = 0; i < times.Count; i++)
                    if (times[i] > from && times[i] <= to) callbacks[i]?.Invoke();
            }
        }
    }

    [Serializable]
    public class ClipTransition
    {
        [SerializeField] AnimationClip _Clip;
        [SerializeField] float _Speed = 1;
        [SerializeField] List<string> _EventNames = new();
        [SerializeField] List<float> _EventTimes = new();
        [NonSerialized] AnimancerEvent.Sequence events;

        public AnimationClip Clip { get => _Clip; set => _Clip = value; }
        public float Speed { get => _Speed; set => _Speed = value; }
        public float Length => _Clip ? _Clip.length : 0;
        public AnimancerEvent.Sequence Events => events ??= new AnimancerEvent.Sequence(_EventNames, _EventTimes);

        /// <summary>Names an event at a normalized time (what the transition's inspector holds).</summary>
        public ClipTransition WithEvent(string name, float normalizedTime)
        {
            _EventNames.Add(name);
            _EventTimes.Add(normalizedTime);
            return this;
        }
    }

    public class AnimancerState
    {
        internal readonly ClipTransition transition;
        internal float time;
        bool ended;

        internal AnimancerState(ClipTransition transition) => this.transition = transition;

        public AnimationClip Clip => transition.Clip;
        public AnimancerEvent.Sequence Events => transition.Events;
        internal float NormalizedTime => transition.Length > 0 ? time / transition.Length : 1;
        internal bool IsOver => ended;

        internal void Advance(float deltaTime, AnimancerComponent owner)
        {
            var from = time == 0 ? -1 : NormalizedTime;
            time += deltaTime * transition.Speed;
            Events.Fire(from, NormalizedTime);
            if (ended || NormalizedTime < 1 || owner.current != this) return;
            ended = true;
            Events.OnEnd?.Invoke();
        }
    }

    public class AnimancerComponent : MonoBehaviour
    {
        internal AnimancerState current;

        public AnimancerState Play(ClipTransition transition)
        {
            if (current?.transition != transition || current.IsOver) current = new AnimancerState(transition);
            return current;
        }

        public void Stop() => current = null;

        public bool IsPlayingClip(AnimationClip clip) => current != null && current.Clip == clip;

        internal void Advance(float deltaTime) => current?.Advance(deltaTime, this);
    }
}
