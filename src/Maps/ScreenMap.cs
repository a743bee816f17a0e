/*
 * Stores the awakened map screen statically so other scripts can show or hide it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Maps
{
    public class ScreenMap : MonoBehaviour
    {
        public static ScreenMap Main;
        
        private void Awake()
        {
            Main = this;
        }
    }
}
