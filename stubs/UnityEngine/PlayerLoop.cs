// Stand-in for Unity's player loop: one deterministic, single-threaded frame at a time, run by the host.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public static class PlayerLoop
    {
        static readonly List<Func<bool>> tickers = new();
        static readonly FrameContext context = new();

        /// <summary>Runs tick once a frame after Update and physics until it returns false.</summary>
        public static void AddTicker(Func<bool> tick) => tickers.Add(tick);

        /// <summary>Makes this thread the main thread: async continuations and async void faults come back to the frame loop.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Install();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Behaviour.RunStarts();
            Behaviour.RunUpdates();
            Physics2D.Step();
            foreach (var tick in tickers.ToArray())
            {
                bool keep;
                try { keep = tick(); }
                catch (Exception e) { Debug.LogException(e); keep = false; }
                if (!keep) tickers.Remove(tick);
            }
            Object.DestroyPending();
            context.Drain();
            Input.EndFrame();
        }

        public static void Frames(int count) { for (var i = 0; i < count; i++) Frame(); }
        public static void Seconds(float seconds) => Frames(Mathf.CeilToInt(seconds * 60f - 0.001f));

        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    try { item.d(item.s); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
