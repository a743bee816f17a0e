/*
 * Scroller cell that shows one buff's icon, loading the sprite asynchronously through Addressables
 * using the buff's icon key.
 */
using Cores;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Specials
{
    public class SpecialBuffView : EnhancedScrollerCellView
    {
        private SpecialBuff _buff;
        
        [SerializeField] private Image image;

        public void Binding(SpecialBuff buff)
        {
            _buff = buff;
            RefreshView();
        }

        private async void RefreshView()
        {
            var buff = _buff;
            var sprite = await Addressables.LoadAssetAsync<Sprite>(buff.IconKey);
            // The cell can be rebound to another buff while the load is pending, so a late sprite
            // is applied only if this is still the same buff.
            if (buff == _buff) image.sprite = sprite;
        }
    }
}
