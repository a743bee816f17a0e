/*
 * Toggles a chosen object on or off each time its button is clicked, such as opening or closing a
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Screens.Settings
{
    public class ShowButton : MonoBehaviour
    {
        [SerializeField] private GameObject target;
        [SerializeField] private Button button;
        private void Awake()
        {
            button.onClick.AddListener(() => target.SetActive(!target.activeSelf));
        }
    }
}
