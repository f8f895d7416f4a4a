/*
 * Tests the main menu's card screens end to end through Play's commands and PointerInput drags and
 * clicks, reading results from "show" dumps, live managers and reflection. ToMenu starts the game
 * and goes from the tutorial to the main menu, returning the data folder; calling it again with
 * that folder restarts on the same saves, which is how each test checks that its changes are kept.
 * Redeem drives the promo code panel, most often with WELCOME1000 to get gold. Texts, Card and
 * Child turn the dumped tree into strings or objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Card library and decks, spell book, heroes, card shop, tech tree, promo codes and
    /// encyclopedia, through the main menu's screens; a restart is a new start on the same data.
    /// </summary>
    public class MenuCardsTests
    {
        /// <summary>
        /// Menu is a whole click command; L is the library panel's path and E the deck editor's
        /// path.
        /// </summary>
        const string Menu = "click Canvas/MainMenu/mainMenuButtons/", L = "Canvas/Library/panel/", E = L + "DeckEdit/";
        const string Promo = "Canvas/PromoCodes/", Tree = "Canvas/TechTree/panel/", Wiki = "Canvas/Wiki/panel/";

        /// <summary>
        /// A start goes to the tutorial; its pause menu leads to the main menu through the loading
        /// screen, whose waits run in real time.
        /// </summary>
        static string ToMenu(string data = null)
        {
            // A null folder gets a new one from Play.Start; the returned path is kept so that a
            // later call can restart on it.
            data = Play.Start(data);
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            // Each try sleeps 20 ms and then runs one frame, up to 200 tries or about 4 seconds of
            // sleep, so that the loading screen's real-time waits can finish.
            for (int i = 0; i < 200 && GameObject.Find("Canvas/MainMenu") == null; i++)
            {
                Thread.Sleep(20);
                Play.Run("frames 1");
            }
            Play.Run("wait 1");
            return data;
        }

        static string Redeem(string code)
        {
            // Returns the promo panel's dump after confirming, which holds the result message.
            return Play.Run("type " + Promo + "inputField " + code, "click " + Promo + "Button_Confirm", "show " + Promo);
        }

        /// <summary>
        /// Read live from the resources manager, so spending shows at once.
        /// </summary>
        static int Gold => ResourcesManager.instance.GetGoldAmount();

        /// <summary>
        /// The texts shown under a path whose object name ends with the given one, in order.
        /// </summary>
        static List<string> Texts(string path, string name)
        {
            // The name goes into the pattern unescaped, so a regex such as "(?:name|descr)"
            // matches several names; the quoted text cannot hold a quote.
            return Regex.Matches(Play.Run("show " + path), "/" + name + " : \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>
        /// The library card showing a title (cards are named by their place in the sorted list).
        /// </summary>
        static string Card(string title)
        {
            // The title is escaped so that it matches literally; if no card has that title, the
            // group is empty and the path ends in "Cards/".
            return L + "Cards/" + Regex.Match(Play.Run("show " + L + "Cards"), "Cards/(Card_\\d+)/title : \"" + Regex.Escape(title) + "\"").Groups[1].Value;
        }

        static GameObject Child(string path, int index)
        {
            // Takes the child by index under the object found at the path, so callers depend on
            // sibling order.
            return GameObject.Find(path).transform.GetChild(index).gameObject;
        }

        [Fact]
        public void LibraryFiltersAndEditsDecksThatComeBackAfterRestart()
        {
            string data = ToMenu();
            // WELCOME1000 provides the 1000 gold that the hero unlock below spends.
            Redeem("WELCOME1000");
            // The silver tier alone shows only Galahad's Charge.
            Play.Run(Menu + "Button_Library", "click " + L + "Filters/Tier_Silver");
            Assert.Equal(new[] { "Galahad's Charge" }, Texts(L + "Cards", "title"));
            // The first click turns the silver filter off again before the type filter is set.
            Play.Run("click " + L + "Filters/Tier_Silver", "click " + L + "Filters/Type_Passives");
            Assert.Equal(new[] { "Good Axes", "Sharp Blades", "Thick Shields" }, Texts(L + "Cards", "title"));
            // "shield" finds "Thick Shields", so the search ignores case.
            Play.Run("click " + L + "Filters/Type_All", "type " + L + "Filters/Search shield");
            Assert.Equal(new[] { "Thick Shields" }, Texts(L + "Cards", "title"));
            // A type command with no text clears the search; then a new deck named Knights is
            // made.
            Play.Run("type " + L + "Filters/Search", "click " + L + "Decks/Button_NewDeck", "type " + E + "deckTitle Knights");

            // In the new deck, a deck card dragged onto a starting slot moves there, and back
            // onto the deck list (whose drop place shows while a card is dragged).
            GameObject deckList = GameObject.Find(E + "DeckCards").transform.parent.Find("DropAnywhere").gameObject;
            // Dragging a library card onto the deck list's drop area adds it to the deck.
            PointerInput.Drag(GameObject.Find(Card("Thick Shields")), deckList);
            PointerInput.Drag(Child(E + "DeckCards", 1), GameObject.Find(E + "Starting/Slot2"));
            // One frame lets the editor rebuild its lists before they are read.
            Play.Run("frames 1");
            // Slot2 is the third starting slot, so the card is at index 2 of the starting names.
            Assert.Equal("Thick Shields", Texts(E + "Starting", "cardName")[2]);
            Assert.Empty(Texts(E + "DeckCards", "cardName"));
            // Dragging the slot back onto the deck list returns the card to the deck.
            PointerInput.Drag(GameObject.Find(E + "Starting/Slot2"), deckList);
            Play.Run("frames 1");
            Assert.Equal(new[] { "Thick Shields" }, Texts(E + "DeckCards", "cardName"));
            Assert.DoesNotContain("Thick Shields", Texts(E + "Starting", "cardName"));
            // Clicking the deck card removes it, so the deck is empty for what follows.
            PointerInput.Click(Child(E + "DeckCards", 1));
            Play.Run("frames 1");

            // Clicks fill the six starting slots, then the deck; a drag onto a drop place inserts.
            foreach (string title in new[] { "Lumberjack", "Stonecutter", "Farm", "Barracks", "Archery Range", "Arrow Tower", "Warehouse" })
            {
                // The first six titles fill the six starting slots, and Warehouse goes to the
                // deck.
                Play.Run("click " + Card(title));
            }
            // Dropped on the deck's drop place, Thick Shields goes in before Warehouse instead of
            // after it.
            Play.Run("drag " + Card("Thick Shields") + " " + E + "DeckCards/DropPlace(Clone)");
            Assert.Equal(new[] { "Thick Shields", "Warehouse" }, Texts(E + "DeckCards", "cardName"));
            // Moving a deck card to another place or onto another card keeps it in the deck.
            PointerInput.Drag(Child(E + "DeckCards", 3), Child(E + "DeckCards", 0));
            Play.Run("frames 1");
            // Dragging onto another card changes the order, and both cards stay in the deck.
            Assert.Equal(new[] { "Warehouse", "Thick Shields" }, Texts(E + "DeckCards", "cardName"));
            PointerInput.Drag(Child(E + "DeckCards", 1), Child(E + "DeckCards", 3));
            Play.Run("frames 1");
            // Dragging back restores the old order.
            Assert.Equal(new[] { "Thick Shields", "Warehouse" }, Texts(E + "DeckCards", "cardName"));

            // Removing by click, a starting card by drag, sorting.
            Play.Run("click " + E + "Starting/Slot0");
            // The click above took Lumberjack out of Slot0, and this click removes Warehouse; Good
            // Axes then fills Slot0, and Sort orders the starting hand by name.
            PointerInput.Click(Child(E + "DeckCards", 3));
            Play.Run("frames 1", "drag " + Card("Good Axes") + " " + E + "Starting/Slot0", "click " + E + "Button_Sort");
            Assert.Equal(new[] { "Archery Range", "Arrow Tower", "Barracks", "Farm", "Good Axes", "Stonecutter" }, Texts(E + "Starting", "cardName"));
            Assert.Equal(new[] { "Thick Shields" }, Texts(E + "DeckCards", "cardName"));

            // Another hero: its cards only; Galahad's card is refused.
            Play.Run("click " + E + "Heroes/Hero1/unlockPanel/unlockButton", "click " + E + "Heroes/Hero1/toggle");
            // Unlocking Hero1 spends 500 of the 1000 gold, and its toggle makes it the deck's
            // hero, after which Galahad's Charge is marked as another hero's card.
            string galahad = Card("Galahad's Charge");
            Assert.Contains("This card belongs to another hero.", Play.Run("hover " + galahad, "show Canvas/InfoPanel"));
            // Clicking it adds nothing: the counts stay at one deck card and six of six starting
            // cards.
            Play.Run("unhover " + galahad, "click " + galahad);
            Assert.Equal("Deck cards: 1", Texts(E, "deckCardsTitle").Single());
            Assert.Equal("Starting hand: 6/6", Texts(E, "startingCardsTitle").Single());

            // Duplicate, then delete the copy.
            Play.Run("click " + E + "Button_Back");
            // Child 1 of the deck list is Knights, after Basic deck.
            PointerInput.Click(Child(L + "Decks/List", 1).transform.Find("Button_Duplicate").gameObject);
            Play.Run("frames 1");
            Assert.Equal(new[] { "Basic deck", "Knights", "Knights" }, Texts(L + "Decks", "title"));
            // Child 2 is the copy; once it is deleted, the last deck shows 7 cards, six starting
            // and one in the deck.
            PointerInput.Click(Child(L + "Decks/List", 2).transform.Find("deleteDeckButton").gameObject);
            Play.Run("frames 1");
            Assert.Equal("(7)", Texts(L + "Decks", "cardAmount").Last());
            Assert.Equal(2, Texts(L + "Decks", "title").Count);

            // Restart on the same data: the decks, their cards and the chosen hero must come back
            // from the saves.
            ToMenu(data);
            Play.Run(Menu + "Button_Library");
            Assert.Equal(new[] { "Basic deck", "Knights" }, Texts(L + "Decks", "title"));
            PointerInput.Click(Child(L + "Decks/List", 1));
            Play.Run("frames 1");
            Assert.Equal(new[] { "Archery Range", "Arrow Tower", "Barracks", "Farm", "Good Axes", "Stonecutter" }, Texts(E + "Starting", "cardName"));
            Assert.Equal(new[] { "Thick Shields" }, Texts(E + "DeckCards", "cardName"));
            // The toggle dump shows that Hero1 is still selected.
            Assert.Contains("Hero1/toggle : on=True", Play.Run("show " + E + "Heroes"));
        }

        [Fact]
        public void SpellBookPutsAnUnlockedSkillIntoTheDeck()
        {
            string data = ToMenu();
            const string S = "Canvas/SpellBook/panel/";
            // The new deck is index 1 of GetDecks, after the basic deck.
            Play.Run(Menu + "Button_Library", "click " + L + "Decks/Button_NewDeck", "click " + E + "Button_SpellBook");
            // Skill0 starts locked at level 0 of 2.
            Assert.Equal("0/2", Texts(S + "Book/Skill0", "level").Single());
            Play.Run("drag " + S + "Book/Skill0 " + S + "Deck/Slot2");
            // Dropping a locked skill leaves slot 2 empty; null and "" both count as empty here.
            Assert.Equal("", CardsManager.instance.GetDecks[1].GlobalSkills[2] ?? "");
            // Unlocking raises the skill to 1/2, and the same drop now puts GlobalSkill_FireRain
            // in the slot.
            Play.Run("click " + S + "Book/Skill0/Button_Unlock", "drag " + S + "Book/Skill0 " + S + "Deck/Slot2");
            Assert.Equal("1/2", Texts(S + "Book/Skill0", "level").Single());
            Assert.Equal("GlobalSkill_FireRain", CardsManager.instance.GetDecks[1].GlobalSkills[2]);

            ToMenu(data);
            Assert.Equal("GlobalSkill_FireRain", CardsManager.instance.GetDecks[1].GlobalSkills[2]);
        }
    
        /// <summary>
        /// A trigger the hero tile's animator received.
        /// </summary>
        static bool Triggered(string path, string trigger)
        {
            Animator animator = GameObject.Find(path).GetComponent<Animator>();
            // The animator's parameter table is a private field named parameters, so reflection
            // fetches it.
            object table = typeof(Animator).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(animator);
            // Calls the table's private generic Get closed over bool, passing the trigger name and
            // false.
            return (bool)table.GetType().GetMethod("Get", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(bool)).Invoke(table, new object[] { trigger, false });
        }

        [Fact]
        public void HeroUnlocksForItsGoldOnlyWithEnoughGold()
        {
            string data = ToMenu();
            const string H = E + "Heroes/Hero1";
            Play.Run(Menu + "Button_Library", "click " + L + "Decks/Button_NewDeck");
            // The hero costs 500, and the player has no gold at this point.
            Assert.Equal("<sprite=3>500", Texts(H + "/unlockPanel", "unlockCostText").Single());
            // Hovering the tile shows the cost and, in red, the lack of gold.
            Assert.Contains("Unlock this hero for: 500<sprite=3>\n\n<color=#B33F1E>Not enough gold.", Play.Run("hover " + H, "show Canvas/InfoPanel"));
            // Unhovering removes the info panel.
            Assert.DoesNotContain("InfoPanel/panel\n", Play.Run("unhover " + H, "show Canvas/InfoPanel"));
            Play.Run("click " + H + "/unlockPanel/unlockButton");
            // Without gold the click fires NeedGold, keeps the unlock button and spends nothing.
            Assert.True(Triggered(H + "/animator", "NeedGold"));
            Assert.Contains(H + "/unlockPanel/unlockButton", Play.Run("show " + H));
            Assert.Equal(0, Gold);

            Redeem("WELCOME1000");
            Play.Run("click " + E + "Button_Back");
            PointerInput.Click(Child(L + "Decks/List", 1));
            // After the redeem, the deck is opened again and the unlock now spends 500 of the 1000
            // and removes the unlock panel.
            Play.Run("frames 1", "click " + H + "/unlockPanel/unlockButton");
            Assert.Equal(500, Gold);
            Assert.DoesNotContain("unlockPanel", Play.Run("show " + H));

            ToMenu(data);
            Assert.Equal(500, Gold);
            // Both the gold and the Mage_Hero unlock come back after the restart, so the hero
            // unlocked through the Hero1 tile is Mage_Hero.
            Assert.True(CardsManager.instance.HasUnlockedhero(CardsManager.instance.Heroes.Single(h => h.ID == "Mage_Hero")));
        }

        [Fact]
        public void ShopSellsPacksForGoldEachDearerAndKeepsThem()
        {
            string data = ToMenu();
            const string S = "Shop/Enviro/";
            Redeem("WELCOME1000");
            Play.Run(Menu + "Button_Shop");
            // The first pack costs 500.
            Assert.EndsWith("500 <sprite=3>", Texts(S + "UI", "costText").Single());
            // The scroll brings the packs on screen; buying PackTwo shows three cards with
            // different titles.
            Play.Run("click " + S + "Scroll", "wait 2", "click " + S + "Packs/PackTwo", "wait 4");
            List<string> drawn = Texts(S + "UI/panel", "title");
            Assert.Equal(3, drawn.Distinct().Count());
            Assert.Equal(500, Gold);
            // The next pack costs 550, 50 more than the first.
            Assert.EndsWith("550 <sprite=3>", Texts(S + "UI", "costText").Single());
            Play.Run("click " + S + "UI/panel/Button_Confirm", "wait 3");

            // 500 gold is too little now: the scroll brings no packs and nothing is bought.
            Play.Run("click " + S + "Scroll", "wait 2");
            // The pack stays off screen near y = -12; precision 1 compares to one decimal place.
            Assert.Equal(-12, GameObject.Find(S + "Packs/PackTwo").transform.position.y, 1);
            // The click is refused because the pack is off screen, and that message is the whole
            // output.
            Assert.Equal(S + "Packs/PackTwo is not on screen\n", Play.Run("click " + S + "Packs/PackTwo", "wait 4"));
            Assert.Contains(S + "UI/Button_Back", Play.Run("show " + S + "UI"));
            Assert.Equal(500, Gold);
            // Only the first purchase is counted.
            Assert.Equal(1, CardsManager.instance.PackOfCardsBuyed);

            ToMenu(data);
            Assert.Equal(500, Gold);
            Assert.Equal(1, CardsManager.instance.PackOfCardsBuyed);
            // The drawn titles are localized names, so the owned cards are turned into the same
            // localized text before the comparison.
            var owned = CardsManager.instance.GetUnlockedCards.Select(c => SoltaVex.Citizens.LocalizationSystem.LocalizationManager.instance.GetText(c.Name));
            Assert.All(drawn, title => Assert.Contains(title, owned));
        }

        [Fact]
        public void TechTreeUnlocksAfterItsPrerequisiteAndResetRefundsEndlessUpgrades()
        {
            string data = ToMenu();
            const string U = Tree + "Upgrades/";
            Redeem("WELCOME1000");
            // Lv3_Major needs its prerequisite, so this click spends nothing and the gold stays at
            // 1000.
            Play.Run(Menu + "Button_TechTree", "click " + U + "TechTree_Lv3_Major/upgradeButton");
            Assert.Equal(1000, Gold);
            // Lv1 and two Endless_Gold levels cost 400 in all, leaving 600.
            Play.Run("click " + U + "TechTree_Lv1/upgradeButton", "click " + U + "Endless_Gold/upgradeButton", "click " + U + "Endless_Gold/upgradeButton");
            Assert.Equal(600, Gold);
            Assert.Contains(CardsManager.instance.GetTechTreeCards, c => c.ID == "WoodBoost_card");
            Assert.Equal("2", Texts(U + "Endless_Gold", "amountText").Single());
            Play.Run("hover " + U + "TechTree_Lv1");
            // The alternation pattern reads both the name line and the description line.
            Assert.Equal(new[] { "Palisade", "Lumberjacks bring more wood." }, Texts(Tree + "Description", "(?:name|descr)"));
            // The reset refunds only the endless levels: the gold is back at 800, so Lv1 kept its
            // 200 and the two endless levels had cost 200.
            Play.Run("click " + Tree + "Button_ResetEndless");
            Assert.Equal(800, Gold);
            Assert.Equal("0", Texts(U + "Endless_Gold", "amountText").Single());

            ToMenu(data);
            Assert.Equal(800, Gold);
            // Only Lv1 is saved as unlocked, and the Lv3 major button is live now that its
            // prerequisite is met.
            Assert.Equal(new[] { "TechTree_Lv1" }, UpgradesManager.instance.UnlockedUpgrades);
            Assert.Contains(CardsManager.instance.GetTechTreeCards, c => c.ID == "WoodBoost_card");
            Assert.Contains("TechTree_Lv3_Major/upgradeButton : button\n", Play.Run(Menu + "Button_TechTree", "show " + U));
        }

        [Fact]
        public void PromoCodeGivesItsGoldAndCardsOnceAndIsRemembered()
        {
            string data = ToMenu();
            Color InputColor() => GameObject.Find(Promo + "inputField/Text").GetComponent<TMP_Text>().color;
            // The message comes from Redeem's dump of the panel.
            Assert.Contains("You received 250 gold and new cards!", Redeem("TREASURY"));
            Assert.Equal(250, Gold);
            Assert.Contains(CardsManager.instance.GetUnlockedCards, c => c.ID == "RoyalTreasury_card");
            // A used code is refused: the input text turns red and the gold stays at 250.
            Redeem("TREASURY");
            Assert.Equal(Color.red, InputColor());
            Assert.Equal(250, Gold);
            Play.Run("wait 2");
            // An unknown code is refused the same way.
            Redeem("NOT-A-CODE");
            Assert.Equal(Color.red, InputColor());

            ToMenu(data);
            // The used code is remembered across a restart.
            Redeem("TREASURY");
            Assert.Equal(Color.red, InputColor());
            Assert.Equal(250, Gold);
        }

        [Fact]
        public void EncyclopediaShowsStatsLoreAbilitiesAndLevels()
        {
            ToMenu();
            // The encyclopedia opens on the building category, showing the wall's two levels.
            Assert.Contains("BUILDING/toggle : on=True", Play.Run(Menu + "Button_Wiki", "show " + Wiki + "Categories"));
            Assert.Equal(new[] { "Wooden Wall", "Stone Wall" }, Texts(Wiki + "Levels", "title"));
            Assert.Equal("1500  <sprite=2>", Texts(Wiki + "Building", "HP").Single());
            // The model preview holds a clone whose child is named after the level, Wooden and
            // then Stone.
            Assert.Contains("(Clone)/Wooden\n", Play.Run("show " + Wiki + "Model"));
            Play.Run("click " + Wiki + "Levels/Level1/toggle");
            Assert.Equal("Stone Wall", Texts(Wiki, "obj_Title").Single());
            Assert.Equal("2500  <sprite=2>", Texts(Wiki + "Building", "HP").Single());
            Assert.Contains("(Clone)/Stone\n", Play.Run("show " + Wiki + "Model"));

            Play.Run("click " + Wiki + "Categories/ORCS/toggle");
            // The orc category shows the Orc Shaman with its HP, lore and abilities.
            Assert.Equal("Orc Shaman", Texts(Wiki, "obj_Title").Single());
            Assert.Equal("1200  <sprite=2>", Texts(Wiki + "Unit", "HP").Single());
            Assert.Equal("An old shaman who keeps the warband alive.", Texts(Wiki + "Unit", "Lore").Single());
            // The abilities text starts with the heal's name, interval and range.
            Assert.StartsWith("<b>Healing Chant:</b> Heals nearby greenskins every 10 s within 8 m.", Texts(Wiki + "Unit", "Abilities").Single());

            Play.Run("click " + Wiki + "Categories/PLAYER_UNITS/toggle");
            Assert.Equal(new[] { "Merlin", "Swordsmen" }, Texts(Wiki + "Objects", "title"));
            // The second entry's Button_Select brings up Swordsmen.
            PointerInput.Click(Child(Wiki + "Objects", 1).transform.Find("panel/Button_Select").gameObject);
            Play.Run("frames 1");
            Assert.Equal("Swordsmen", Texts(Wiki, "obj_Title").Single());
            Assert.Equal("60  <sprite=2>", Texts(Wiki + "Unit", "HP").Single());
        }
    }
}
