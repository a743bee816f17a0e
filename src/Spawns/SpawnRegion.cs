/*
 * Registers each enabled region in a static dictionary keyed by its ID. It generates random points
 * inside its polygon collider by rejection sampling within the collider's bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Spawns
{
    [RequireComponent(typeof(PolygonCollider2D))]
    public class SpawnRegion : MonoBehaviour
    {
        public RegionID id;
        /// <summary>
        /// Dictionary.Add throws if two enabled regions share an ID.
        /// </summary>
        public static readonly Dictionary<RegionID, SpawnRegion> Regions = new();
        private PolygonCollider2D _collider;
        private void Awake()
        {
            _collider = GetComponent<PolygonCollider2D>();
        }

        private void OnEnable()
        {
            Regions.Add(id, this);
        }

        private void OnDisable()
        {
            Regions.Remove(id);
        }

        private void OnValidate()
        {
            name = id.ToString();
        }

        public List<Vector2> GenPoints(int count)
        {
            List<Vector2> points = new List<Vector2>();

            int i = 0;
            // Loops until count points are accepted, so a region with zero area never returns; a
            // count of 0 or less returns an empty list.
            while (i < count)
            {
                var point = RandomPointInBounds();
                // ClosestPoint returns the point itself when it lies inside the collider, so an
                // exact match means the point is accepted.
                Vector2 closestPoint = _collider.ClosestPoint(new Vector2(point.x, point.y));

                if (Math.Abs(closestPoint.x - point.x) < float.Epsilon && Math.Abs(closestPoint.y - point.y) < float.Epsilon)
                {
                    points.Add(point);
                    i++;
                }
            }

            return points;
        }

        private Vector2 RandomPointInBounds()
        {
            Bounds bounds = _collider.bounds;
            return new Vector2(
                Random.Range(bounds.min.x, bounds.max.x),
                Random.Range(bounds.min.y, bounds.max.y));
        }
    }
}
