/*
 * The range circle ignores the mouse; SetPosition always returns zero.
 */
using UnityEngine;

namespace Indicators {
    public class RangeIndicator : Splat {
        public override Vector2 SetPosition(Vector2 localPosition) {
            return Vector2.zero;
        }
    }
}
