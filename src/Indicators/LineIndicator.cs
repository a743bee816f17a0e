/*
 * Rotates the line splat toward the mouse around the manager and returns the mouse point
 * unchanged.
 */
using UnityEngine;

namespace Indicators {
    public class LineIndicator : Splat {
        public override Vector2 SetPosition(Vector2 mousePosition) {
            var dir = mousePosition - (Vector2)Manager.transform.position;
            var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            
            // Subtracting 90 degrees turns the local up axis toward the mouse.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle - 90));

            return mousePosition;
        }
    }
}
