// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): a BehaviorTree component holds a tree of
// tasks as serialized data, so each instance of a prefab gets its own tasks. Once enabled it is ticked
// every frame from the root: a Selector runs its children until one succeeds or runs, a Sequence until
// one fails or runs; Disabled tasks are skipped. A composite that has a running child goes on with it,
// as Behavior Designer does, unless a conditional abort says otherwise: Self re-checks the composite's
// own conditionals before its running child, LowerPriority lets a higher branch whose conditionals now
// pass take over. A task reached gets OnAwake once and OnStart before its first OnUpdate; OnEnd when it
// ends, or when a tick no longer reaches it while it was running.
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Failure,
        Success,
        Running
    }

    [Serializable]
    public abstract class Task
    {
        [SerializeField] string friendlyName = "";
        [SerializeField] bool disabled;
        protected GameObject gameObject;
        internal bool awoken, running;

        public string FriendlyName { get => friendlyName; set => friendlyName = value; }
        public bool Disabled { get => disabled; set => disabled = value; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }

        protected T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Bind(GameObject owner)
        {
            gameObject = owner;
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    public abstract class ParentTask : Task
    {
        [SerializeField] List<Task> children = new();

        public List<Task> Children => children;
    }

    public enum AbortType
    {
        None,
        Self,
        LowerPriority,
        Both
    }

    public abstract class Composite : ParentTask
    {
        [SerializeField] AbortType abortType;
        internal int runningChild = -1;

        public AbortType AbortType { get => abortType; set => abortType = value; }
    }

    public class Selector : Composite
    {
    }

    public class Sequence : Composite
    {
    }
}

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField] Task rootTask;
        bool ticking;
        readonly HashSet<Task> running = new(), reached = new();

        /// <summary>The tree (what the Behavior Designer editor holds).</summary>
        public Task RootTask { get => rootTask; set => rootTask = value; }

        public void EnableBehavior()
        {
            foreach (var task in All(rootTask)) task.Bind(gameObject);
            ticking = true;
        }

        public Task FindTaskWithName(string taskName) => All(rootTask).FirstOrDefault(t => t.FriendlyName == taskName);

        static IEnumerable<Task> All(Task task) =>
            task is ParentTask parent ? new[] { task }.Concat(parent.Children.SelectMany(All)) : new[] { task };

        void Update()
        {
            if (!ticking) return;
            reached.Clear();
            try
            {
                Run(rootTask);
            }
            finally
            {
                foreach (var task in running.Where(t => !reached.Contains(t)).ToArray()) End(task);
                foreach (var composite in All(rootTask).OfType<Composite>().Where(c => !reached.Contains(c))) composite.runningChild = -1;
            }
        }

        TaskStatus Run(Task task)
        {
            reached.Add(task);
            if (task is Composite composite) return Run(composite);
            if (!task.awoken)
            {
                task.awoken = true;
                task.OnAwake();
            }
            if (!task.running)
            {
                task.running = true;
                running.Add(task);
                task.OnStart();
            }
            var result = task.OnUpdate();
            if (result != TaskStatus.Running) End(task);
            return result;
        }

        TaskStatus Run(Composite composite)
        {
            var selector = composite is Selector;
            var children = composite.Children;
            var start = Math.Max(composite.runningChild, 0);
            for (var i = 0; i < composite.runningChild; i++)
            {
                if (children[i].Disabled) continue;
                if (selector && children[i] is Composite { AbortType: AbortType.LowerPriority or AbortType.Both } higher && ConditionsPass(higher))
                {
                    start = i;
                    break;
                }
                if (!selector && composite.AbortType is AbortType.Self or AbortType.Both && children[i] is Conditional && Run(children[i]) == TaskStatus.Failure)
                {
                    composite.runningChild = -1;
                    return TaskStatus.Failure;
                }
            }
            for (var i = start; i < children.Count; i++)
            {
                if (children[i].Disabled) continue;
                var status = Run(children[i]);
                if (status == TaskStatus.Running)
                {
                    composite.runningChild = i;
                    return status;
                }
                if (status == (selector ? TaskStatus.Success : TaskStatus.Failure))
                {
                    composite.runningChild = -1;
                    return status;
                }
            }
            composite.runningChild = -1;
            return selector ? TaskStatus.Failure : TaskStatus.Success;
        }

        /// <summary>Whether a branch's leading conditionals pass now.</summary>
        bool ConditionsPass(Composite branch)
        {
            foreach (var child in branch.Children.Where(c => !c.Disabled).TakeWhile(c => c is Conditional))
                if (Run(child) == TaskStatus.Failure) return false;
            return true;
        }

        void End(Task task)
        {
            task.running = false;
            running.Remove(task);
            task.OnEnd();
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
