
/*
 * Spawn region ids, with caves in the 100s, rivers in the 200s and 0 for unknown.
 */
namespace Spawns
{
    public enum RegionID
    {
        unknown_area = 0,
        
        cave_01 = 101,
        cave_02 = 102,
        cave_03 = 103,
        cave_04 = 104,
        
        river_01 = 201,
        river_02 = 202,
        river_03 = 203,
    }
}
