/*
 * Declares Panel_SelectBlessing, a MonoBehaviour component with no members.
 */
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blesses
{
    public class Panel_SelectBlessing : MonoBehaviour
    {
    }
}
