/*
 * A ranged attack that adds a fraction of the hit target's current HP to each hit's damage. The
 * fraction is read once at awake from the hero_archer card's health_percent value.
 */
using Cards;
using Entities;
using Projectiles;

namespace AI.Actions
{
    public class AttackHeroArcher : AttackRanged
    {
        public override EntityAction Action { get; } = new Attack_HeroArcher();
    }
    
    public class Attack_HeroArcher : Attack_Ranged
    {
        private float HealthPercent;
        private AttackHeroArcher Ref;


        public override void OnAwake()
        {
            base.OnAwake();

            CardConfig card = CardsConfig.GetCard("hero_archer");
            HealthPercent = card.CustomValue("health_percent");
            
            Ref = (AttackHeroArcher) Self.attack;
        }

        protected override float ModifyDamage(Entity hitTarget, float damage, Projectile projectile)
        {
            // For example, base 10 against a target at 200 HP with fraction 0.05 gives 10 + 10 =
            // 20.
            float targetHealthDealt = hitTarget.CurrentHP * HealthPercent;
            return damage + targetHealthDealt;
        }
    }
}
