/*
 * Converts between the AgentType enum and navmesh agent type ids in both directions. ID maps Fly
 * and Water to their constants and any other value to the walkable id. AgentType maps a surface's
 * agentTypeID back, and treats any unmatched id as Ground.
 */
using Unity.AI.Navigation;

namespace Entities
{
    public static class AgentTypeExtension
    {
        /// <summary>
        /// Must equal the agent type ids the navmesh surfaces are built with, or AgentType falls
        /// back to Ground.
        /// </summary>
        private const int FlyAgentTypeID = -334000983;
        private const int WaterAgentTypeID = 1479372276;
        private const int WalkableAgentTypeID = -1372625422;

        public static int ID(this AgentType type)
        {
            switch (type)
            {
                case Entities.AgentType.Fly:
                    return FlyAgentTypeID;
                case Entities.AgentType.Water:
                    return WaterAgentTypeID;
                default:
                    return WalkableAgentTypeID;
            }
        }

        public static AgentType AgentType(this NavMeshSurface surface)
        {
            switch (surface.agentTypeID)
            {
                case FlyAgentTypeID:
                    return Entities.AgentType.Fly;
                case WaterAgentTypeID:
                    return Entities.AgentType.Water;
                default:
                    return Entities.AgentType.Ground;
            }
        }
    }
}
