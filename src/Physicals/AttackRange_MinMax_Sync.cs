/*
 * Precomputes a 20-point unit circle once in the static constructor and scales it to any radius.
 * This yields point arrays suited to a PolygonCollider2D range shape.
 */
using UnityEngine;

namespace Physicals
{
    public class AttackRange_MinMax_Sync : MonoBehaviour
    {
        [SerializeField] private PolygonCollider2D collider;
        
        private const int Roundness = 20;
        private static readonly Vector2[] BasePoints = new Vector2[Roundness];
        
        static AttackRange_MinMax_Sync()
        {
            // 360 / 20 gives 18 degrees between neighbouring points, so point 5 sits at 90
            // degrees, (0, 1).
            int angleDif = 360 / Roundness;
            for (var i = 0; i < Roundness; i++)
            {
                var angle = angleDif * i * Mathf.Deg2Rad;
                BasePoints[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            }
        }

        public static Vector2[] GetPoints(float radius)
        {
            // A fresh array is returned on each call, so callers may change it without touching
            // BasePoints; radius 2 turns (1, 0) into (2, 0).
            var points = new Vector2[Roundness];
            for (var i = 0; i < Roundness; i++)
            {
                points[i] = BasePoints[i] * radius;
            }
            return points;
        }
        
        public void Sync(float min, float max)
        {
        }
    }
}
