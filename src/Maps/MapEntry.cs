/*
 * A map selection button that hides the map screen and asks the game to load the map whose ID is
 * set in the inspector.
 */
using Cores;
using Screens.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace Maps
{
    public class MapEntry : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private int id;
        
        private void Awake()
        {
            button.onClick.AddListener(LoadMap);
        }

        private void LoadMap()
        {
            ScreenMap.Main.gameObject.SetActive(false);
            TDGame.LoadMap(id);
        }
    }
}
