/*
 * Wraps UniTask waits so that each of them uses one shared CancellationTokenSource. Start replaces
 * that source when a battle begins. End cancels it, so every Yield, Delay, DelayRandom or
 * WaitUntil still pending stops with cancellation. WhenAll and WhenAny pass no token and just
 * await the tasks given to them.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using UnityEngine;

namespace Cores
{


    public static class BattleTask
    {
        // call this in battle start
        public static void Start()
        {
            // Creates a fresh source, so waits started after this call are no longer cancelled.
            // Waits begun before it keep the old token.
            cancellation = new();

        }

        // call this in battle end to clear all tasks
        public static void End()
        {
            // The token stays cancelled afterwards, so any later wait ends at once until Start
            // runs again.
            cancellation.Cancel();
        }

        public static async UniTask Yield()
        {
            await UniTask.Yield(cancellation.Token);
        }

        public static async UniTask Delay(float seconds)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(seconds), cancellationToken: cancellation.Token);
        }

        public static async UniTask DelayRandom(float minSeconds, float maxSeconds)
        {
            // The float overload of Range includes both ends; for example, (1, 3) gives a delay
            // between 1 and 3 seconds.
            await Delay(UnityEngine.Random.Range(minSeconds, maxSeconds));
        }

        public static async UniTask DelayRandom(Vector2 secondRange)
        {
            // x is the minimum and y the maximum.
            await DelayRandom(secondRange.x, secondRange.y);
        }

        public static async UniTask WaitUntil(Func<bool> predicate)
        {
            await UniTask.WaitUntil(predicate, cancellationToken: cancellation.Token);
        }

        public static async UniTask WhenAll(params UniTask[] tasks)
        {
            await UniTask.WhenAll(tasks);
        }
        public static async UniTask WhenAny(params UniTask[] tasks)
        {
            await UniTask.WhenAny(tasks);
        }


        /// <summary>
        /// Initialised here so that waits work even before the first Start call.
        /// </summary>
        public static CancellationTokenSource cancellation = new();
    }
}
