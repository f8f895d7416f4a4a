/*
 * Redeems a promo code typed into the field. It looks up the code's Reusable flag and validates
 * the code through PromoCodesManager. On success it clears the field, plays a sound, shows the
 * redeem message for 2 s and refreshes the menu gold; on failure it turns the text red for 1 s.
 */
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class UI_PromoCodes : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField inputField;
        [SerializeField]
        private TMP_Text reedemText;
        [SerializeField]
        private UI_MainMenu UI_MainMenu;
        [SerializeField] private AudioClip wrongCode;
        [SerializeField] private AudioClip correctCode;


        public void Button_Confirm()
        {
            string _code = inputField.text;
            // Unknown codes are validated as non-reusable.
            bool reusable = false;

            var promo = PromoCodesManager.Instance.promoCodes.FirstOrDefault(n=>n.Code == _code);
            if(promo != null)
            {
                reusable = promo.Reusable;
            }

            if(PromoCodesManager.Instance.IsCorrectCode(_code, reusable))
            {
                inputField.text = "";
                SoundManager.Instance.Play(correctCode);

                reedemText.text = PromoCodesManager.Instance.UseCode(_code, reusable);
                // The message is cleared by name through Invoke after 2 s, so renaming
                // ResetReedemText stops this.
                Invoke("ResetReedemText", 2);
                UI_MainMenu.UpdateGold();
            }
            else
            {
                SoundManager.Instance.Play(wrongCode);

                inputField.textComponent.color = Color.red;
                Invoke("ResetTextColor", 1);
            }
        }

        private void ResetTextColor()
        {
            inputField.textComponent.color = Color.white;
        }
        private void ResetReedemText()
        {
            reedemText.text = "";
        }
    }
}
