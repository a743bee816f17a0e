/*
 * Aiming overlay that is configured with chained calls before use. SetCaster, UseRange, and one of
 * UsePoint, UseLine or UseCone select the mode. Show then activates it. SetPosition follows the
 * caster and passes the mouse position to the chosen splat, storing the aimed point in Result.
 * SetPosition throws if no Use* call has chosen a splat yet. Hide deactivates the overlay and
 * clears both radii.
 */
using UnityEngine;

namespace Indicators {
    public class Indicator : MonoBehaviour {
        Camera MainCamera;
        [SerializeField] Transform caster;
        [SerializeField] RangeIndicator rangeIndicator;
        [SerializeField] PointIndicator pointIndicator;
        [SerializeField] LineIndicator lineIndicator;
        [SerializeField] LineIndicator coneIndicator;

        public float pointRadius { get; private set; }
        public float rangeRadius { get; private set; }
        /// <summary>
        /// Range mode is on only for a positive radius, and Hide resets it to zero.
        /// </summary>
        public bool UseRangedRadius => rangeRadius > 0;
        
        Splat CurrentSplat;
        public IndicatorResult Result;

        void Awake() {
            MainCamera = Camera.main;
            // Each child needs its manager before its own SetPosition reads Manager.transform or
            // Manager's radii.
            rangeIndicator.SetManager(this);
            pointIndicator.SetManager(this);
            lineIndicator.SetManager(this);
            coneIndicator.SetManager(this);
        }

        public void Show() {
            gameObject.SetActive(true);
            if (UseRangedRadius) {
                rangeIndicator.gameObject.SetActive(true);
            }
        }
        public void Hide() {
            gameObject.SetActive(false);
            pointRadius = 0;
            // This is checked before rangeRadius is cleared, so the range circle is switched off
            // only if range mode was on.
            if (UseRangedRadius) {
                rangeIndicator.gameObject.SetActive(false);
                rangeRadius = 0;
            }
        }

        public void SetPosition(Vector2 mousePosition) {
            if (caster) {
                // Splats measure from this transform, so it is moved to the caster first.
                transform.position = caster.position;
            }
            Result.point = CurrentSplat.SetPosition(mousePosition);
        }
        
        public Indicator SetCaster(Transform caster) {
            this.caster = caster;
            return this;
        }

        public Indicator UseRange(float radius) {
            rangeRadius = radius;
            // Scale is the diameter: a radius of 3 gives a scale of 6.
            rangeIndicator.transform.localScale = rangeRadius * 2 * Vector3.one;
            return this;
        }

        public Indicator UsePoint(float radius) {
            pointRadius = radius;
            CurrentSplat = pointIndicator;
            // Also makes this the active splat; a radius of 1.5 gives a scale of 3.
            pointIndicator.transform.localScale = pointRadius * 2 * Vector3.one;
            return this;
        }

        public Indicator UseLine() {
            CurrentSplat = lineIndicator;
            return this;
        }

        public Indicator UseCone() {
            CurrentSplat = coneIndicator;
            return this;
        }
    }
}
