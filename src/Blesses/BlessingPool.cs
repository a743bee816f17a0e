/*
 * Declares BlessingPool, a class with no members or behavior.
 */
using UnityEngine;

namespace Blesses
{
    public class BlessingPool
    {
    }   
}
