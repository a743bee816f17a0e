/*
 * Projectile subtype declaring empty trigger enter and exit handlers; movement comes from the base
 * class.
 */
namespace Projectiles
{
    using Entities;
    using UnityEngine;

    public class SpikeProjectile : Projectile
    {
        private void OnTriggerEnter2D(Collider2D col)
        {
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
        }
    }
}
