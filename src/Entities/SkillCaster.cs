/*
 * MonoBehaviour holding an in-progress flag and an indicator object; Update returns at once when
 * idle.
 */
using Indicators;
using UnityEngine;
using UnityEngine.UI;

namespace Entities {
    public class SkillCaster : MonoBehaviour {
        public bool InProgress { get; private set; }

        public GameObject indicator;

        private void Update() {
            if (!InProgress) {
                return;
            }
        }
    }
}
