/*
 * While enabled, bobs the object in local Y between -movement and +movement in an endless yoyo
 * tween, and kills the tween when the parent entity dies.
 */
using DG.Tweening;
using Entities;
using UnityEngine;

namespace UX
{
    public class Floating : MonoBehaviour
    {
        public float movement = 0.1f;
        public float duration = 0.1f;
        public Ease ease = Ease.OutQuad;

        private Entity self;
        private Tween tween;

        void Awake()
        {
            self = GetComponentInParent<Entity>();
        }

        void OnEnable()
        {
            // A zero-duration move snaps the object to the bottom first, so the loop swings evenly
            // around its rest height.
            transform.DOLocalMoveY(-movement, 0);
            tween = transform.DOLocalMoveY(movement, duration)
                        .SetEase(ease)
                        .SetLoops(-1, LoopType.Yoyo);

            if (self)
            {
                self.OnDeath += OnSelfDeath;
            }
        }

        void OnDisable()
        {
            tween?.Kill();
            if (self) self.OnDeath -= OnSelfDeath;
        }

        void OnSelfDeath(Entity _)
        {
            tween?.Kill();
        }
    }
}
