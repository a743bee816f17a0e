/*
 * Base component for battle buffs: each subclass supplies an icon key for the buff list and reacts
 * to activation, deactivation, and the start and end of night.
 */
using Cores;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Specials
{
    public abstract class SpecialBuff : MonoBehaviour
    {
        public abstract string IconKey { get; }

        public abstract void OnActive();
        public abstract void OnDeactivate();

        public virtual void OnEnterNight()
        {
        }

        public virtual void OnExitNight()
        {
        }
    }
}
