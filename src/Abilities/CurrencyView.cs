/*
 * Shows an amount with group separators, so 12500 appears as "12,500" under an English culture.
 */
using TMPro;
using UnityEngine;

namespace Abilities
{
    public class CurrencyView : MonoBehaviour
    {
        [SerializeField] TMP_Text valueTxt;

        public void Set(int amount)
        {
            valueTxt.SetText($"{amount:N0}");
        }
    }
}
