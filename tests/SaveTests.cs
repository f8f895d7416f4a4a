/*
 * Starts the game on a new data folder, saves a deck holding the first card, a tech-tree card, 777
 * gold and the used coupon "SPRING", then starts again on the same folder and checks that each
 * comes back. It then makes a second profile, switches to it and back, and deletes it, to show
 * that decks, gold and used coupons belong to one profile. Every check reads the shared managers,
 * so it sees whatever the last Start or SwitchProfile loaded.
 */
using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Resources;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu game's saves: each profile's state comes back from the files after a restart.
    /// </summary>
    public class SaveTests
    {
        static CardsManager Cards => CardsManager.instance;

        [Fact]
        public void ProfilesKeepTheirOwnStateAcrossRestarts()
        {
            string data = Play.Start();
            Play.Run("wait 1");
            Card card = Cards.GetAllCards[0];
            Deck deck = Cards.CreateNewDeck();
            deck.Cards.Add(card);
            BaseSaveManager.Instance.SaveDeck(deck.Cards, deck.Guid, "Cards", deck.GlobalSkills);
            Cards.AddTechTreeCard(card);
            ResourcesManager.instance.SetGold(777);
            BaseSaveManager.Instance.SaveUsedCoupon("SPRING");

            // Restarts on the folder returned by the first start, so the checks below read what
            // was saved there.
            Play.Start(data);
            Play.Run("wait 1");
            Assert.Contains(Cards.GetDecks, d => d.Guid == deck.Guid && d.Cards.Any(c => c.ID == card.ID));
            Assert.Contains(Cards.GetTechTreeCards, c => c.ID == card.ID);
            Assert.Equal(777, ResourcesManager.instance.GetGoldAmount());
            // The code is added first so that the false result comes from the saved used coupon
            // and not from an unknown code.
            PromoCodesManager.Instance.promoCodes.Add(new PromoCodesManager.PromoCode { Code = "SPRING" });
            Assert.False(PromoCodesManager.Instance.IsCorrectCode("SPRING", false));

            BaseSaveManager.UserProfile first = BaseSaveManager.Instance.CurrentProfile;
            BaseSaveManager.Instance.SaveProfile("Second");
            BaseSaveManager.Instance.SwitchProfile(BaseSaveManager.Instance.UserProfiles.First(p => p.DisplayName == "Second"), false);
            Assert.DoesNotContain(Cards.GetDecks, d => d.Guid == deck.Guid);
            Assert.NotEqual(777, ResourcesManager.instance.GetGoldAmount());
            Assert.True(PromoCodesManager.Instance.IsCorrectCode("SPRING", false));
            BaseSaveManager.Instance.SwitchProfile(first, false);
            Assert.Equal(777, ResourcesManager.instance.GetGoldAmount());
            BaseSaveManager.Instance.DeleteProfile("Second");
            Assert.DoesNotContain(BaseSaveManager.Instance.UserProfiles, p => p.DisplayName == "Second");
        }
    }
}
