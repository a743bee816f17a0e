// Stand-in for Unity's player loop, the part that the Unity editor or player runs: messages found by
// name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, trigger and mouse messages),
// activation, deferred Destroy, coroutines, and the frame. The host and the tests drive it:
// Player.Reset() before a start, then Player.Frame() for each frame at a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameStep = 1f / 60f;

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Component> components = new();
        static readonly List<Object> destroyQueue = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        static readonly LoopContext context = new();

        /// <summary>Destroys every object and clears the loop's waits, tweens, contacts, input and time.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var root in objects.Where(o => o.transform.parent is null).ToArray()) Destroy(root);
            ProcessDestroys();
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            UniTaskLoop.Clear();
            DG.Tweening.DOTween.Clear();
            Physics2D.Clear();
            Input.Clear();
            Time.Reset();
            context.Drain();
        }

        /// <summary>Runs one frame: Start, physics and mouse, UniTask waits, Update, agents, coroutines,
        /// LateUpdate, Animancer, tweens, destroys.</summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance();
            foreach (var b in Behaviours().Where(b => !b.started && b.isActiveAndEnabled).ToArray())
            {
                b.started = true;
                Send(b, "Start");
            }
            context.Drain();
            Physics2D.Step();
            context.Drain();
            UniTaskLoop.Tick();
            context.Drain();
            // FixedUpdate is never sent here, unlike Unity's loop, which calls it at the fixed
            // timestep alongside Update.
            SendAll("Update");
            foreach (var agent in Object.FindObjectsOfType<AI.NavMeshAgent>()) agent.Step(Time.deltaTime);
            StepCoroutines();
            context.Drain();
            SendAll("LateUpdate");
            foreach (var animancer in Object.FindObjectsOfType<Animancer.AnimancerComponent>()) animancer.Advance(Time.deltaTime);
            context.Drain();
            DG.Tweening.DOTween.Step(Time.deltaTime);
            context.Drain();
            ProcessDestroys();
            context.Drain();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given game seconds at the fixed step (frames run while time is paused).</summary>
        public static void Run(float seconds)
        {
            for (var i = Mathf.CeilToInt(seconds / FrameStep - 0.001f); i > 0; i--) Frame();
        }

        static IEnumerable<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().Where(b => !b.destroyed);

        static void SendAll(string message)
        {
            foreach (var b in Behaviours().Where(b => Find(b.GetType(), message) != null).ToArray())
                if (b.started && b.isActiveAndEnabled) Send(b, message);
            context.Drain();
        }

        static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return messages[(type, name)] = found;
        }

        internal static void Send(Component c, string name, object argument = null)
        {
            if (c is not MonoBehaviour) return;
            var method = Find(c.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendToObject(GameObject go, string name, object argument)
        {
            foreach (var c in go.components.ToArray()) Send(c, name, argument);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (c is not Behaviour b || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnabled && b.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            var all = Hierarchy(go).SelectMany(o => o.components).OfType<Behaviour>().Where(b => b.onEnabled).ToArray();
            foreach (var collider in all.OfType<Collider2D>()) Physics2D.Drop(collider);
            foreach (var b in all) Disable(b);
            coroutines.RemoveAll(co => !co.owner.gameObject.activeInHierarchy);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabled) return;
            if (b is Collider2D collider) Physics2D.Drop(collider);
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Hierarchy(c.gameObject)));

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed || destroyQueue.Contains(o)) return;
            if (o is GameObject || o is Component) destroyQueue.Add(o);
            else o.destroyed = true;
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) continue;
                // A queued Transform matches neither branch and is dropped without a message,
                // unlike Unity, which logs an error and leaves the Transform in place.
                if (o is GameObject go)
                {
                    if (go.activeInHierarchy) Deactivate(go);
                    go.transform.SetParentSilently(null);
                    foreach (var each in Hierarchy(go).ToArray()) Kill(each);
                }
                else if (o is Component c && c is not Transform)
                {
                    if (c is Behaviour b) Disable(b);
                    Kill(c);
                    c.gameObject.components.Remove(c);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Kill(c);
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is Behaviour { awoken: true }) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, startFrame = Time.frameCount };
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        static bool Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) return false;
                // Any yielded value other than WaitForSeconds (null, a Coroutine, a nested
                // IEnumerator or anything else) resumes on the next frame, unlike Unity, where
                // yielding a Coroutine or IEnumerator waits until that routine finishes.
                co.resumeAt = co.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.startFrame == Time.frameCount || Time.time < co.resumeAt) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy || !Step(co)) coroutines.Remove(co);
            }
        }

        /// <summary>The loop thread's context: async void exceptions are posted here and logged, as Unity does.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> posted = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) posted.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) next;
                    lock (posted)
                    {
                        if (posted.Count == 0) return;
                        next = posted.Dequeue();
                    }
                    try
                    {
                        next.d(next.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
