/*
 * Shows a one-line hint or error message. Tip contexts map to fixed instructions shown in green,
 * and error contexts map to messages shown in red. Any unmapped context shows an empty string.
 * Hide deactivates the view.
 */
using TMPro;
using UnityEngine;

namespace UX
{
    public class TipView : MonoBehaviour
    {
        [SerializeField] private Color greenColor = Color.green;
        [SerializeField] private Color whiteColor = Color.white;
        [SerializeField] private Color redColor = Color.red;

        [SerializeField] private TMP_Text text;

        public void Show(TipContext context)
        {
            gameObject.SetActive(true);

            var str = context switch
            {
                TipContext.ChoosePlaceToSummon => "Choose a place to summon",
                TipContext.ChooseHeroToFollow => "Choose a hero to follow",
                TipContext.ChoosePlaceToBuild => "Choose a place to build",
                TipContext.ChoosePlaceToMove => "Choose a place to move",
                _ => ""
            };

            text.SetText(str);
            // The colour is set on every call because both Show overloads write to the same text
            // component.
            text.color = greenColor;
        }

        public void Show(ErrorContext context)
        {
            gameObject.SetActive(true);

            var str = context switch
            {
                ErrorContext.ReachMaximumNumberOfHeroes =>
                    $"Reach maximum number of heroes ({Cores.TDGame.Battle.Heroes.Count}/{Cores.TDGame.Battle.MaxHeroesAmount}).",
                ErrorContext.LetSummonHeroesFirst => "Let's summon the heroes first.",
                ErrorContext.NeedAtLeastOneHeroWithoutMinions => "Need at least one hero without minions.",
                ErrorContext.CanOnlyBeUsedAtDay => "Can only be used at day.",
                ErrorContext.CanOnlyBeUsedAtNight => "Can only be used at night.",
                _ => ""
            };


            text.SetText(str);
            text.color = redColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
