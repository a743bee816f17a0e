/*
 * Shares one cancellation source across battle awaits, so End cancels every pending Yield, Delay
 * and WaitUntil that holds its token, and Start replaces the source for a new battle. Delay runs
 * on the Update loop and follows the time scale, because ignoreTimeScale is false. WhenAll and
 * WhenAny wrap UniTask's versions and do not pass the token.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Cores
{
    public static class BattleTask
    {
        public static CancellationTokenSource cancellation = new();

        public static void Start()
        {
            // Awaits started before this call keep the old token. Only calls made afterwards use
            // the new one.
            cancellation = new CancellationTokenSource();
        }

        public static void End()
        {
            // Pending awaits then throw OperationCanceledException, and the source stays cancelled
            // until Start runs.
            cancellation.Cancel();
        }

        public static async UniTask Yield()
        {
            await UniTask.Yield(cancellation.Token);
        }

        public static async UniTask Delay(float seconds)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(seconds),
                false,
                PlayerLoopTiming.Update,
                cancellation.Token);
        }

        public static async UniTask DelayRandom(float minSeconds, float maxSeconds)
        {
            // The float overload of Random.Range includes both ends.
            await Delay(Random.Range(minSeconds, maxSeconds));
        }

        public static async UniTask DelayRandom(Vector2 secondRange)
        {
            await DelayRandom(secondRange.x, secondRange.y);
        }

        public static async UniTask WaitUntil(Func<bool> predicate)
        {
            await UniTask.WaitUntil(predicate, PlayerLoopTiming.Update, cancellation.Token);
        }

        public static async UniTask WhenAll(params UniTask[] tasks)
        {
            await UniTask.WhenAll(tasks);
        }

        public static async UniTask WhenAny(params UniTask[] tasks)
        {
            await UniTask.WhenAny(tasks);
        }
    }
}
