/*
 * Base for indicator pieces; Indicator assigns Manager, then passes mouse positions in.
 */
using UnityEngine;

namespace Indicators {
    public abstract class Splat : MonoBehaviour {
        protected Indicator Manager;
        public abstract Vector2 SetPosition(Vector2 localPosition);
        public void SetManager(Indicator manager) => Manager = manager;
    }
}
