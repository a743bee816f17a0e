/*
 * Base for selection action buttons, shown for an entity and hidden by the actions panel.
 */
using Entities;
using UnityEngine;

namespace Abilities
{
    public abstract class ActionButton : MonoBehaviour
    {
        public abstract void Show(Entity entity);

        public abstract void Hide();
    }
}
