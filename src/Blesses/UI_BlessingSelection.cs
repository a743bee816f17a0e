/*
 * Declares UI_BlessingSelection, a MonoBehaviour component with no members.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Blesses
{
    public class UI_BlessingSelection : MonoBehaviour
    {    
    }
}
