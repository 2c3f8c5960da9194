// Stand-in for UniTask (Cysharp.Threading.Tasks): async tasks that complete on the frame loop (UnityEngine.PlayerLoop).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }
    /// <summary>
    /// Only Update exists here, while UniTask's PlayerLoopTiming has many more stages; the timing
    /// arguments below are ignored.
    /// </summary>
    public enum PlayerLoopTiming { Update }

    /// <summary>A promise that completes once; it is its own awaiter, may be awaited many times, and runs waiting continuations inline.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public class UniTask : ICriticalNotifyCompletion
    {
        Action continuations;
        internal ExceptionDispatchInfo error;
        internal UniTask() { }
        public UniTaskStatus Status { get; private set; }
        public bool IsCompleted => Status != UniTaskStatus.Pending;
        public UniTask GetAwaiter() => this;
        public void GetResult() { if (!IsCompleted) throw new InvalidOperationException("UniTask is not completed."); error?.Throw(); }
        public void OnCompleted(Action continuation) { if (IsCompleted) continuation(); else continuations += continuation; }
        public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);

        internal bool Complete(UniTaskStatus status, ExceptionDispatchInfo e = null)
        {
            if (IsCompleted) return false;
            (Status, error) = (status, e);
            var c = continuations; continuations = null; c?.Invoke();
            return true;
        }
        internal bool Fail(Exception e) => Complete(e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(e));

        /// <summary>Runs without awaiting; a fault is logged, a cancellation ignored.</summary>
        public void Forget() => OnCompleted(() => { try { GetResult(); } catch (OperationCanceledException) { } catch (Exception e) { Debug.LogException(e); } });

        public static UniTask CompletedTask { get; } = new() { Status = UniTaskStatus.Succeeded };

        /// <summary>Game time: done on the first frame after the call whose summed deltaTime reaches delay.</summary>
        public static UniTask Delay(TimeSpan delay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = default, CancellationToken cancellationToken = default)
        {
            // ignoreTimeScale is ignored and scaled deltaTime is always counted, whereas UniTask
            // counts unscaled time when it is true.
            var left = delay.TotalSeconds - 1e-6;
            return Wait(() => (left -= Time.deltaTime) <= 0, cancellationToken);
        }
        public static UniTask Yield(CancellationToken cancellationToken = default) => Wait(() => true, cancellationToken);
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = default, CancellationToken cancellationToken = default) => Wait(predicate, cancellationToken);

        /// <summary>
        /// Tasks are awaited in array order, so a fault surfaces only once every earlier task has
        /// finished, whereas UniTask's WhenAll faults as soon as any task faults.
        /// </summary>
        public static async UniTask WhenAll(params UniTask[] tasks) { foreach (var t in tasks) await t; }
        /// <summary>Index of the first task to finish; faults or cancels if that one did.</summary>
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var any = new UniTask<int>();
            for (var i = 0; i < tasks.Length; i++)
            {
                var (t, n) = (tasks[i], i);
                t.OnCompleted(() => { if (!any.IsCompleted) { any.result = n; any.Complete(t.Status, t.error); } });
            }
            return any;
        }

        /// <summary>A frame ticker: cancellation is checked every tick (and at the call), done() from the next frame on.</summary>
        static UniTask Wait(Func<bool> done, CancellationToken token)
        {
            var task = new UniTask();
            var frame = Time.frameCount;
            bool Tick()
            {
                if (token.IsCancellationRequested) return !task.Fail(new OperationCanceledException(token));
                if (Time.frameCount == frame) return true;
                bool ok;
                try { ok = done(); } catch (Exception e) { task.Fail(e); return false; }
                if (ok) task.Complete(UniTaskStatus.Succeeded);
                return !ok;
            }
            if (Tick()) PlayerLoop.AddTicker(Tick);
            return task;
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public class UniTask<T> : UniTask
    {
        internal T result;
        internal UniTask() { }
        public new UniTask<T> GetAwaiter() => this;
        public new T GetResult() { base.GetResult(); return result; }
    }

    /// <summary>Builder of `async UniTask` methods; continuations resume the state machine inline, no ExecutionContext.</summary>
    public struct AsyncUniTaskMethodBuilder
    {
        UniTask task;
        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => task ??= new();
        public void Start<S>(ref S machine) where S : IAsyncStateMachine => machine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine machine) { }
        public void SetResult() => Task.Complete(UniTaskStatus.Succeeded);
        public void SetException(Exception exception) => Task.Fail(exception);
        public void AwaitOnCompleted<A, S>(ref A awaiter, ref S machine) where A : INotifyCompletion where S : IAsyncStateMachine { _ = Task; awaiter.OnCompleted(machine.MoveNext); }
        public void AwaitUnsafeOnCompleted<A, S>(ref A awaiter, ref S machine) where A : ICriticalNotifyCompletion where S : IAsyncStateMachine { _ = Task; awaiter.UnsafeOnCompleted(machine.MoveNext); }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        UniTask<T> task;
        public static AsyncUniTaskMethodBuilder<T> Create() => default;
        public UniTask<T> Task => task ??= new();
        public void Start<S>(ref S machine) where S : IAsyncStateMachine => machine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine machine) { }
        public void SetResult(T result) { Task.result = result; Task.Complete(UniTaskStatus.Succeeded); }
        public void SetException(Exception exception) => Task.Fail(exception);
        public void AwaitOnCompleted<A, S>(ref A awaiter, ref S machine) where A : INotifyCompletion where S : IAsyncStateMachine { _ = Task; awaiter.OnCompleted(machine.MoveNext); }
        public void AwaitUnsafeOnCompleted<A, S>(ref A awaiter, ref S machine) where A : ICriticalNotifyCompletion where S : IAsyncStateMachine { _ = Task; awaiter.UnsafeOnCompleted(machine.MoveNext); }
    }
}
