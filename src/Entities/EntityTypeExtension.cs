/*
 * Answers which entity types have each ability. Heroes and minions can move on request. Heroes,
 * minions and monsters can find targets and move. Those three plus towers and the main tower can
 * attack. Every other type gets false from all four.
 */
namespace Entities
{
    public static class EntityTypeExtension
    {
        public static bool CanMoveByRequest(this EntityType type)
        {
            return type is EntityType.Hero or EntityType.Minion;
        }

        public static bool CanFindingTarget(this EntityType type)
        {
            return type is EntityType.Hero or EntityType.Minion or EntityType.Monster;
        }

        public static bool CanAttack(this EntityType type)
        {
            return type is EntityType.Hero or EntityType.Minion 
                or EntityType.Monster or EntityType.Tower 
                or EntityType.MainTower;
        }

        public static bool CanMove(this EntityType type)
        {
            return type is EntityType.Hero or EntityType.Minion or EntityType.Monster;
        }
    }
}
