/*
 * Buff with no activation effect that carries a sale fraction, 0.45 by default, and its icon key.
 */
namespace Specials
{

    public class Special_Sale : SpecialBuff
    {
        public override void OnActive() { }
        public override void OnDeactivate() { }

        public float SalePercent = 0.45f;
        public override string IconKey { get; } = "buff_icon_sale";
    }
}
