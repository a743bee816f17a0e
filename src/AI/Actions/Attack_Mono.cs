/*
 * Abstract base for attack components; it adds nothing beyond CustomBehavior's Action contract.
 */
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public abstract class Attack_Mono : CustomBehavior
    {
    }
}
