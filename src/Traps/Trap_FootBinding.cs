/*
 * Trap that binds targets in place a limited number of times and shows the remaining uses on the
 * entity's label. A detected target is bound after a random delay if it is still alive and in
 * range, uses remain, and enough time has passed since the last binding. A target that is already
 * prevented from moving is retried shortly afterwards. Each binding lasts until its duration ends
 * or the target dies. After that, the trap dies if it is out of uses, or otherwise binds the same
 * target again if it is still alive.
 */
using Entities;
using UnityEngine;
using Cores;
using Maps;
using Cysharp.Threading.Tasks;

namespace Traps
{
    public class Trap_FootBinding : AbstractTrap
    {
        [Space, SerializeField] private float effectDuration = 6;
        [SerializeField] private int useTime = 6;

        [Space, SerializeField] private Vector2 delayDetect = new(1f, 2f);
        [SerializeField] private Vector2 delayReBinding = new(0.2f, 0.35f);

        [SerializeField] private float delayNextTarget = 0.35f;

        [Space, SerializeField] private GameObject partPrefab;

        private float _lastBinding;

        protected override void Awake()
        {
            base.Awake();

            Self.labelTest.SetText($"{useTime}");
        }

        public override void OnTrigger(Entity entity)
        {
            OnDetect(entity).Forget();
        }

        private async UniTask OnDetect(Entity entity)
        {
            await BattleTask.DelayRandom(delayDetect);
            CauseFootBinding(entity).Forget();
        }

        private async UniTask CauseFootBinding(Entity target)
        {
            // Keeps bindings at least delayNextTarget seconds apart, measured from the time the
            // last binding was applied.
            await BattleTask.WaitUntil(() => Time.time - _lastBinding >= delayNextTarget);

            if (!target.IsAlive) return;
            if (!Self.findingDetector.targets.Contains(target)) return;
            // Once uses reach zero, any attempts still pending just stop.
            if (useTime == 0) return;

            if (target.IsMovePrevent)
            {
                await BattleTask.DelayRandom(delayReBinding);
                CauseFootBinding(target).Forget();
            }
            else
            {
                var part = Instantiate(partPrefab, target.FootPosition, Quaternion.identity, LevelContainer.Projectiles);
                // The same FootBinding instance is the key passed to both AddPreventMove and
                // RemovePreventMove.
                var binding = new FootBinding { target = target, part = part };

                useTime--;
                Self.labelTest.SetText($"{useTime}");

                _lastBinding = Time.time;

                target.AddPreventMove(binding).Forget();
                ResolveFootBinding(binding).Forget();
            }
        }

        private async UniTask ResolveFootBinding(FootBinding binding)
        {
            var duration = BattleTask.Delay(effectDuration);
            var targetDeath = BattleTask.WaitUntil(() => !binding.target.IsAlive);
            // Whichever wait finishes first ends the binding.
            await BattleTask.WhenAny(duration, targetDeath);
            binding.target.RemovePreventMove(binding).Forget();
            Destroy(binding.part);

            if (useTime == 0)
            {
                Self.OnStartDeath();
                return;
            }

            if (binding.target.IsAlive)
            {
                await BattleTask.DelayRandom(delayReBinding);
                CauseFootBinding(binding.target).Forget();
            }
        }
    }

    public class FootBinding
    {
        public Entity target;
        public GameObject part;
    }
}
