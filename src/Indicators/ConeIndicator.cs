/*
 * Abstract Splat subtype that adds no members of its own.
 */
using UnityEngine;

namespace Indicators {
    public abstract class ConeIndicator : Splat {
    }
}
