/*
 * Main tower entity, adding nothing to the Entity base type.
 */
using Entities;

namespace Towers
{
    public class MainTower : Entity
    {

    }
}
