/*
 * Serializable holder for an indicator's aimed point and direction.
 */
using System;
using UnityEngine;

namespace Indicators {
    [Serializable]
    public class IndicatorResult {
        public Vector2 point;
        public Vector2 direction;
    }
}
