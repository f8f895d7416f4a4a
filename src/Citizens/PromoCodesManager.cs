/*
 * Checks and redeems promo codes against the list in promoCodes, and remembers codes already used
 * so single-use checks can reject them. Redeeming grants gold and/or cards, saves obtained cards
 * and the used code, and returns a localized description. SetupUsedCodes loads a saved list of
 * used codes into the manager.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class PromoCodesManager : MonoBehaviour
    {
        public List<PromoCode> promoCodes = new List<PromoCode>() {  }; 
        [SerializeField]
        private List<string> promoCodesUsed = new List<string>();

        [System.Serializable]
        public class PromoCode
        {
            public string Code;
            public string Description;
            public bool IsGoldBonus;
            public bool IsCardBonus;
            public List<Card> CardBonus = new List<Card>();
            public bool Reusable;
            public int GoldBonus;

            /// <summary>
            /// Gold and card bonuses are independent flags, so one code can give both. Cards the
            /// player cannot obtain are skipped, and cards are saved whenever the card flag is set.
            /// </summary>
            public void ReedemCode()
            {
                if (IsGoldBonus)
                {
                    ResourcesManager.instance.AddGold(GoldBonus);
                }

                if (IsCardBonus)
                {
                    foreach (Card card in CardBonus)
                    {
                        if (CardsManager.instance.CanObtainCard(card))
                        {
                            CardsManager.instance.ObtainCard(card);
                        }
                    }
                    BaseSaveManager.Instance.SaveCards();
                }
            }

            public string GetDescription()
            {
                // The localized text is used as a format string with GoldBonus as {0}; a bonus of
                // 250 fills {0} with 250.
                return string.Format(LocalizationManager.instance.GetText(Description), GoldBonus);
            }
        }


        public static PromoCodesManager Instance;

        /// <summary>
        /// Replaces the used codes with a profile's saved list.
        /// </summary>
        public void SetupUsedCodes(List<string> codes)
        {
            // Entries are copied one by one into the manager's own list, so the caller's list is
            // not shared.
            promoCodesUsed.Clear();
            foreach (string code in codes)
            {
                promoCodesUsed.Add(code);
            }
        }

        void Awake()
        {
            // The first instance stays; later copies destroy their GameObject.
            if (Instance == null)
            {
                Instance = this;
                return;
            }
            Destroy(this.gameObject);
        }

        public bool IsCorrectCode(string code, bool reusable)
        {
            // The reusable argument comes from the caller. When it is false, a code already in the
            // used list is rejected.
            if (!reusable)
            {
                if (promoCodesUsed.Contains(code))
                {
                    return false;
                }
            }

            // Returns true as soon as any promo has exactly this code; the comparison is
            // case-sensitive.
            foreach (var item in promoCodes.Where(item => item.Code == code).Select(item => new { }))
            {
                return true;
            }

            return false;
        }

        public string UseCode(string code, bool reusable)
        {
            if (!reusable)
            {
                if (promoCodesUsed.Contains(code))
                {
                    return "";
                }
            }

            foreach (PromoCode demoCode in promoCodes)
            {
                if (demoCode.Code == code)
                {
                    // The code is recorded as used even when the call was reusable, and only the
                    // first matching promo is redeemed.
                    promoCodesUsed.Add(demoCode.Code);
                    demoCode.ReedemCode();
                    BaseSaveManager.Instance.SaveUsedCoupon(demoCode.Code);
                    return demoCode.GetDescription();
                }
            }

            // An empty string means the code was rejected or not found.
            return "";
        }

        
    }
}
