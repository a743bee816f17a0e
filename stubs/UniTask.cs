// Stand-in for UniTask (Cysharp.Threading.Tasks): async UniTask / UniTask<T> methods, Forget, and the
// waits (Yield, Delay, WaitForSeconds, WaitUntil) checked once a frame by the stand-in player loop; a
// wait made during a frame is first checked in the next. Continuations run on the loop's thread as
// soon as a wait completes; a cancelled token ends a wait with OperationCanceledException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        /// <summary>
        /// This stub defines only the Update timing, unlike UniTask, whose PlayerLoopTiming also
        /// names the other player loop stages, such as Initialization, FixedUpdate and
        /// PreLateUpdate.
        /// </summary>
        Update
    }

    /// <summary>The frame's waits: each returns true when it is finished.</summary>
    internal static class UniTaskLoop
    {
        static List<Func<bool>> active = new(), added = new();

        internal static void Add(Func<bool> wait) => added.Add(wait);

        internal static void Tick()
        {
            active.AddRange(added);
            added = new List<Func<bool>>();
            var running = active;
            active = new List<Func<bool>>();
            foreach (var wait in running)
            {
                bool done;
                try
                {
                    done = wait();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (!done) active.Add(wait);
            }
        }

        internal static void Clear()
        {
            active.Clear();
            added.Clear();
        }
    }

    internal class Promise
    {
        List<Action> continuations = new();
        internal ExceptionDispatchInfo Error { get; private set; }
        internal bool IsCompleted => continuations == null;

        internal void SetResult() => Complete(null);
        internal void SetException(Exception e) => Complete(ExceptionDispatchInfo.Capture(e));
        internal void SetCanceled(CancellationToken token) => SetException(new OperationCanceledException(token));

        protected void Complete(ExceptionDispatchInfo error)
        {
            if (IsCompleted) return;
            Error = error;
            var run = continuations;
            continuations = null;
            foreach (var continuation in run)
            {
                try
                {
                    continuation();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else continuations.Add(continuation);
        }

        internal void ThrowIfFailed() => Error?.Throw();
    }

    internal sealed class Promise<T> : Promise
    {
        internal T Value { get; private set; }

        internal void SetResult(T value)
        {
            if (IsCompleted) return;
            Value = value;
            Complete(null);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Promise promise;

        internal UniTask(Promise promise) => this.promise = promise;

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new(promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;

            internal Awaiter(Promise promise) => this.promise = promise;

            public bool IsCompleted => promise == null || promise.IsCompleted;
            public void GetResult() => promise?.ThrowIfFailed();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation)
            {
                if (promise == null) continuation();
                else promise.OnCompleted(continuation);
            }
        }

        static UniTask Wait(Func<bool> finished, CancellationToken token)
        {
            var promise = new Promise();
            if (token.IsCancellationRequested) promise.SetCanceled(token);
            else
                UniTaskLoop.Add(() =>
                {
                    if (token.IsCancellationRequested) promise.SetCanceled(token);
                    else if (finished()) promise.SetResult();
                    return promise.IsCompleted;
                });
            return new UniTask(promise);
        }

        public static UniTask Yield(CancellationToken cancellationToken = default) => Wait(() => true, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default)
        {
            var elapsed = 0f;
            var seconds = (float)delayTimeSpan.TotalSeconds;
            return Wait(() => (elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) >= seconds, cancellationToken);
        }

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) =>
            Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, delayTiming, cancellationToken);

        /// <summary>
        /// The timing argument is ignored in this stub, as with Delay: the predicate is checked
        /// once per frame in the single tick, not at the player loop stage UniTask would use.
        /// </summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) => Wait(predicate, cancellationToken);

        public static UniTask WhenAll(params UniTask[] tasks)
        {
            var promise = new Promise();
            var left = tasks.Length;
            if (left == 0) promise.SetResult();
            foreach (var task in tasks)
                task.GetAwaiter().UnsafeOnCompleted(() =>
                {
                    try
                    {
                        task.GetAwaiter().GetResult();
                        if (--left == 0) promise.SetResult();
                    }
                    catch (Exception e)
                    {
                        promise.SetException(e);
                    }
                });
            return new UniTask(promise);
        }

        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var promise = new Promise<int>();
            foreach (var (task, index) in tasks.Select((t, i) => (t, i)))
                task.GetAwaiter().UnsafeOnCompleted(() =>
                {
                    try
                    {
                        task.GetAwaiter().GetResult();
                        promise.SetResult(index);
                    }
                    catch (Exception e)
                    {
                        promise.SetException(e);
                    }
                });
            return new UniTask<int>(promise);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Promise<T> promise;
        readonly T value;

        internal UniTask(Promise<T> promise)
        {
            this.promise = promise;
            value = default;
        }

        internal UniTask(T value)
        {
            promise = null;
            this.value = value;
        }

        public Awaiter GetAwaiter() => new(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;

            internal Awaiter(UniTask<T> task) => this.task = task;

            public bool IsCompleted => task.promise == null || task.promise.IsCompleted;

            public T GetResult()
            {
                if (task.promise == null) return task.value;
                task.promise.ThrowIfFailed();
                return task.promise.Value;
            }

            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation)
            {
                if (task.promise == null) continuation();
                else task.promise.OnCompleted(continuation);
            }
        }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs on without being awaited: a cancellation is dropped, any other exception logged.</summary>
        public static void Forget(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            awaiter.UnsafeOnCompleted(() => Report(awaiter.GetResult));
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            var awaiter = task.GetAwaiter();
            awaiter.UnsafeOnCompleted(() => Report(() => awaiter.GetResult()));
        }

        static void Report(Action getResult)
        {
            try
            {
                getResult();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Boxes an async method's state machine at its first await, so that it resumes in place.</summary>
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        TStateMachine machine;

        /// <summary>The builder's resume action, made once; the builder holds it before the machine is copied in.</summary>
        internal static Action Resume(ref Action moveNext, ref TStateMachine stateMachine)
        {
            if (moveNext != null) return moveNext;
            var box = new StateMachineBox<TStateMachine>();
            moveNext = () => box.machine.MoveNext();
            box.machine = stateMachine;
            return moveNext;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise promise;
        Action moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => promise?.SetResult();

        public void SetException(Exception exception) => (promise ??= new Promise()).SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Resume(ref moveNext, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            awaiter.UnsafeOnCompleted(StateMachineBox<TStateMachine>.Resume(ref moveNext, ref stateMachine));
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        Promise<T> promise;
        T result;
        Action moveNext;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => promise != null ? new UniTask<T>(promise) : new UniTask<T>(result);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T value)
        {
            if (promise != null) promise.SetResult(value);
            else result = value;
        }

        public void SetException(Exception exception) => (promise ??= new Promise<T>()).SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Resume(ref moveNext, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            awaiter.UnsafeOnCompleted(StateMachineBox<TStateMachine>.Resume(ref moveNext, ref stateMachine));
        }
    }
}
