/*
 * Component base that exposes a behavior-tree action for the tree to run.
 */
using AI;
using Entities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AI.Actions
{
    public abstract class CustomBehavior : MonoBehaviour
    {
        public abstract EntityAction Action { get; }
    }
}
