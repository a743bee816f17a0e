/*
 * Trap that, at night, fires a homing projectile that hypnotizes a target in range and then rests
 * for a random cooldown. The battle's day and night events drive it: night starts a cooldown, and
 * if it is still night when the cooldown ends, the trap shows its ready signal and tries to
 * attack. Day only hides the signal. An attack picks the first target that is not already
 * hypnotizing, and it is skipped while the trap is cooling down or in the middle of an attack.
 */
using Cores;
using Entities;
using Projectiles;
using UnityEngine;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace Traps
{
    public class Trap_Hypnotize : AbstractTrap
    {
        [SerializeField] private Vector2 cooldown = new(4f, 6f);
        [SerializeField] private Vector2 delayDetect = new(0.5f, 0.75f);

        [SerializeField] private GameObject readySignal;
        [SerializeField] private Projectile projectile;

        private bool IsCooldown { get; set; }
        private bool IsAttacking { get; set; }

        protected override void Awake()
        {
            base.Awake();
            
            // The ready signal starts hidden and appears only when a night cooldown ends.
            StartSleep();
        }

        private void OnEnable()
        {
            TDGame.Battle.OnDay += OnDay;
            TDGame.Battle.OnNight += OnNight;
        }

        private void OnDisable()
        {
            // Unsubscribing is skipped when there is no battle to unsubscribe from.
            if (TDGame.Battle == null) return;

            TDGame.Battle.OnDay -= OnDay;
            TDGame.Battle.OnNight -= OnNight;
        }

        public override void OnTrigger(Entity entity)
        {
            CauseHypnotize().Forget();
        }

        private async UniTask CauseHypnotize()
        {
            // The checks run after the detection delay, so they see the targets and flags as they
            // are at that moment, not as they were when the trigger fired.
            await BattleTask.DelayRandom(delayDetect);

            if (Self.findingDetector.NoTarget) return;
            var isAllTargetsHypnotizing = Self.findingDetector.targets.All(t => t.IsHypnotizing);
            if (isAllTargetsHypnotizing) return;
            if (IsCooldown) return;
            if (IsAttacking) return;

            var target = Self.findingDetector.targets.First(t => !t.IsHypnotizing);
            // IsAttacking blocks other triggers for the 1.25 seconds of windup and follow-through.
            // The target flag keeps later attacks aimed at other targets.
            IsAttacking = true;
            target.IsHypnotizing = true;

            Self.model.transform.DOShakeScale(1.25f, 1, 5, 90f);

            await BattleTask.Delay(0.75f);

            Projectile.ShootHoming(Self, target, transform.position, OnHit, projectile, ProjectileParam.Prefab);
            await BattleTask.Delay(0.5f);

            IsAttacking = false;
            StartCooldown().Forget();
        }

        private void OnHit(Entity target, Projectile a)
        {
            target.ApplyHypnotize().Forget();
        }

        private void OnDay()
        {
            StartSleep();
        }

        private void OnNight()
        {
            StartCooldown().Forget();
        }

        private async UniTask StartCooldown()
        {
            IsCooldown = true;
            // The signal is hidden for the whole cooldown and shown again only if night is still
            // on when the cooldown ends.
            StartSleep();
            await BattleTask.DelayRandom(cooldown);
            IsCooldown = false;

            if (TDGame.Battle.IsNight)
            {
                StartAwake();
                CauseHypnotize().Forget();
            }
            else
            {
                StartSleep();
            }
        }

        private void StartAwake()
        {
            readySignal.SetActive(true);
        }

        private void StartSleep()
        {
            readySignal.SetActive(false);
        }
    }
}
