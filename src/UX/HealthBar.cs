/*
 * Health bar for its parent entity that redraws each time the entity's health changes. Health and
 * shield share one bar, whose full width stands for max HP plus shield. The health segment is
 * left-aligned, and the shield segment follows right after it. The fill is coloured by whether the
 * entity is a monster, and the bar is visible only when the entity is damaged or shielded.
 */
using DG.Tweening;
using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace UX
{
    public class HealthBar : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private float duration = 0.25f;
        [SerializeField] private Ease ease = Ease.OutQuad;

        [SerializeField] private Color friendlyColor = Color.green;
        [SerializeField] private Color enemyColor = Color.red;
        [SerializeField] private Color shieldColor = Color.cyan;

        #endregion

        private CanvasGroup canvasGroup;

        [SerializeField] private RectTransform fillImg;
        [SerializeField] private RectTransform heathFill;
        [SerializeField] private RectTransform shieldFill;

        private Tween _tween;

        private Entity Self;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Fill(float percent)
        {
            _tween?.Kill();
            var a = -fillImg.sizeDelta.x * (1 - percent);
            _tween = fillImg.DOLocalMove(new Vector3(a, 0), duration).SetEase(ease);
        }

        private void OnEnable()
        {
            Self = GetComponentInParent<Entity>();
            Self.OnHealthChanged += OnHealthChanged;

            var colorImg = heathFill.GetComponent<Image>();
            colorImg.color = Self.type == EntityType.Monster ? enemyColor : friendlyColor;
        }

        private void OnDisable()
        {
            Self.OnHealthChanged -= OnHealthChanged;
        }

        private void OnHealthChanged(Entity a)
        {
            var size = fillImg.sizeDelta;

            var totalHealth = Self.MaxHP + Self.Shield;
            var hpPercent = Self.CurrentHP / totalHealth;
            heathFill.sizeDelta = new Vector2(size.x * hpPercent, size.y);
            // With a centred pivot, shifting left by half the missing width pins the left edge of
            // the segment to the bar's left edge. For example, at width 100 and 60% HP, the
            // segment is 60 wide at x -20.
            var healthFillLocalPosX = -size.x * (1 - hpPercent) / 2;
            heathFill.localPosition = new Vector3(healthFillLocalPosX, 0);

            var shieldPercent = Self.Shield / totalHealth;
            if (shieldPercent == 0)
            {
                shieldFill.gameObject.SetActive(false);
            }
            else
            {
                shieldFill.gameObject.SetActive(true);
                shieldFill.sizeDelta = new Vector2(size.x * shieldPercent, size.y);
                // Starts from the same left-aligned position and adds the health width. For
                // example, with max HP 80, shield 20 and current HP 60, the total is 100: health
                // spans -50 to 10, and the shield is 20 wide at x -40 + 60 = 20, spanning 10 to
                // 30.
                var shieldFillLocalPosX = -size.x * (1 - shieldPercent) / 2 + heathFill.sizeDelta.x;
                shieldFill.localPosition = new Vector3(shieldFillLocalPosX, 0);
            }

            //Show
            var full = hpPercent < 1 || shieldPercent > 0;
            // The bar is hidden with alpha instead of being deactivated, so the component stays
            // enabled and keeps receiving health events.
            canvasGroup.alpha = full ? 1 : 0;
        }
    }
}
