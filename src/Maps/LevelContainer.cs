/*
 * Publishes the scene's three serialized parent transforms through static fields, so other code,
 * such as projectile spawning, can parent new objects without a scene reference.
 */
using UnityEngine;

namespace Maps
{
    public class LevelContainer : MonoBehaviour
    {
        public static Transform Entities;
        public static Transform Projectiles;
        public static Transform Simulator3D;
        
        [SerializeField] private Transform entities;
        [SerializeField] private Transform projectiles;
        [SerializeField] private Transform simulator3D;
        
        /// <summary>
        /// The statics stay null until this Awake runs, and a later instance overwrites them.
        /// </summary>
        private void Awake()
        {
            Entities = entities;
            Projectiles = projectiles;
            Simulator3D = simulator3D;
        }
    }
}
