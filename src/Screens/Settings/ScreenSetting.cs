/*
 * Pause menu that freezes game time while enabled and restores it when disabled. Its buttons close
 * the menu, restart the current map, or quit to the map selection screen.
 */
using Cores;
using Maps;
using UnityEngine;
using UnityEngine.UI;

namespace Screens.Settings
{
    public class ScreenSetting : MonoBehaviour
    {
        [SerializeField] private Button closeBtn;
        [SerializeField] private Button restartBtn;
        [SerializeField] private Button quitBtn;
        
        private void Awake()
        {
            restartBtn.onClick.AddListener(RequestRestart);
            quitBtn.onClick.AddListener(QuitMap);
            closeBtn.onClick.AddListener(() => gameObject.SetActive(false));
        }

        private async void RequestRestart()
        {
            // Closing first resumes time through OnDisable before the reload is awaited.
            Close();
            await TDGame.ReloadMap();
        }

        private async void QuitMap()
        {
            Close();
            await TDGame.UnloadMap();
            // The map screen is shown only after unloading finishes.
            ScreenMap.Main.gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            // Zero timeScale stops deltaTime-driven movement; OnDisable sets it back to 1, not to
            // any earlier custom scale.
            Time.timeScale = 0;
        }

        private void OnDisable()
        {
            Time.timeScale = 1;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
