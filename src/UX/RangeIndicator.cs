/*
 * Draws a circular range outline with a LineRenderer and scales an optional fill to the same
 * radius. Show moves the indicator under a given transform at an offset and rebuilds the points.
 * Hide moves it back under the parent it had in Awake and deactivates it.
 */
using UnityEngine;

namespace UX
{
    [RequireComponent(typeof(LineRenderer))]
    public class RangeIndicator : MonoBehaviour
    {
        [SerializeField] private Transform fill;
        
        [Range(0, 50)] public int segments = 50;

        private float _xradius = 5f;
        private float _yradius = 5f;
        private LineRenderer line;
        private Transform root;

        private void Awake()
        {
            line = gameObject.GetComponent<LineRenderer>();
            // The extra point closes the loop: segments steps of 360/segments degrees across
            // segments + 1 points make one full turn, so the last point lands on the first. The
            // count is fixed here, so it matches segments as it was at Awake.
            line.positionCount = segments + 1;

            root = transform.parent;
        }

        public void Show(float radius, Transform parent, Vector2 offset = default)
        {
            Show(radius, radius, parent, offset);
            if (fill)
            {
                fill.localScale = Vector3.one * radius;
            }
        }

        public void Hide()
        {
            // Hiding an indicator that is already inactive does nothing, so repeated calls do not
            // reparent it again.
            if (!gameObject.activeSelf) return;
            
            transform.SetParent(root);
            gameObject.SetActive(false);
        }

        private void Show(float xRadius, float yRadius, Transform parent, Vector2 offset)
        {
            gameObject.SetActive(true);
            transform.SetParent(parent);
            transform.localPosition = offset;
            _xradius = xRadius;
            _yradius = yRadius;
            CreatePoints();
        }

        private void CreatePoints()
        {
            // The first point sits 20 degrees clockwise from the top, because sin gives x and cos
            // gives y, which makes angle 0 point up.
            var x = 20f;

            for (var i = 0; i < segments + 1; i++)
            {
                var _x = Mathf.Sin(Mathf.Deg2Rad * x) * _xradius;
                var _y = Mathf.Cos(Mathf.Deg2Rad * x) * _yradius;

                line.SetPosition(i, new Vector3(_x, _y, 0));

                x += 360f / segments;
            }
        }
    }
}
