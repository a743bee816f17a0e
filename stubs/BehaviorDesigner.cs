// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): a BehaviorTree component holds a tree of
// tasks as serialized data, so each instance of a prefab gets its own tasks. Once enabled it is ticked
// every frame from the root: a Selector runs its children until one succeeds or runs, a Sequence until
// one fails or runs; Disabled tasks are skipped. A task reached gets OnAwake once and OnStart before
// its first OnUpdate; OnEnd when it ends, or when a tick no longer reaches it while it was running.
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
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
        protected Transform transform;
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
            transform = owner.transform;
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

        public void AddChild(Task child, int index) => children.Insert(index, child);
    }

    public abstract class Composite : ParentTask
    {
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
            }
        }

        TaskStatus Run(Task task)
        {
            if (task is ParentTask parent)
            {
                var selector = task is Selector;
                foreach (var child in parent.Children.Where(c => !c.Disabled))
                {
                    var status = Run(child);
                    if (status == TaskStatus.Running || status == (selector ? TaskStatus.Success : TaskStatus.Failure)) return status;
                }
                return selector ? TaskStatus.Failure : TaskStatus.Success;
            }
            reached.Add(task);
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
