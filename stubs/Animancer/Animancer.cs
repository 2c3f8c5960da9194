// Stand-in for Animancer: plays a clip transition over the clip's length in game time, firing its named events, then OnEnd.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine { public class AnimationClip : Object { public float length; } }

namespace Animancer
{
    /// A named event at a normalized time of the clip; callbacks are added at run time.
    [Serializable]
    public class AnimancerEvent
    {
        public string name;
        public float normalizedTime;
        [NonSerialized] public Action callback;

        [Serializable]
        public class Sequence
        {
            public List<AnimancerEvent> events = new();
            [NonSerialized] public Action OnEnd;
            public void Add(string name, float normalizedTime) => events.Add(new AnimancerEvent { name = name, normalizedTime = normalizedTime });
            public void AddCallback(string name, Action callback) =>
                (events.Find(e => e.name == name) ?? throw new ArgumentException($"No event named '{name}'.")).callback += callback;
        }
    }

    [Serializable]
    public class ClipTransition
    {
        public AnimationClip Clip;
        public AnimancerEvent.Sequence Events = new();
    }

    public class AnimancerState
    {
        public AnimationClip Clip;
        public float Speed = 1;
    }

    public class AnimancerComponent : MonoBehaviour
    {
        AnimancerState current;

        /// Returns null (and plays nothing) for a null clip or an inactive/destroyed object.
        public AnimancerState Play(ClipTransition transition)
        {
            if (transition?.Clip == null || this == null || !gameObject.activeInHierarchy) return null;
            var s = current = new AnimancerState { Clip = transition.Clip };
            var events = new List<AnimancerEvent>(transition.Events.events);
            events.Sort((a, b) => a.normalizedTime.CompareTo(b.normalizedTime));
            int frame = Time.frameCount, next = 0;
            double time = 0;
            PlayerLoop.AddTicker(() =>
            {
                if (current != s || this == null || !gameObject.activeInHierarchy) return false;
                if (Time.frameCount != frame) time += s.Clip.length > 0 ? (double)Time.deltaTime * s.Speed / s.Clip.length : 1;
                while (next < events.Count && events[next].normalizedTime <= time)
                {
                    events[next++].callback?.Invoke();
                    if (current != s) return false;
                }
                if (time < 1) return true;
                // This stub invokes OnEnd once and then stops its ticker, unlike Animancer, which
                // keeps invoking an end event every frame after its time has passed until another
                // animation plays.
                transition.Events.OnEnd?.Invoke();
                return false;
            });
            return s;
        }
    }
}
