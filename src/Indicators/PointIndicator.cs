/*
 * Moves the point splat to the mouse offset from the manager and returns its world position.
 */
using UnityEngine;

namespace Indicators {
    public class PointIndicator : Splat {
        public override Vector2 SetPosition(Vector2 mousePosition) {
            var dir = mousePosition - (Vector2)Manager.transform.position;
            if (Manager.UseRangedRadius) {
                // Example: manager at origin, rangeRadius 5, mouse at (6,8): length 10 clamps to
                // (3,4).
                dir = Vector2.ClampMagnitude(dir, Manager.rangeRadius);
            }
            
            transform.localPosition = dir;
            return transform.position;
        }
    }
}
