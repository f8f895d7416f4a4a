/*
 * Builds the menu's content in one call, whose order matters. It adds the Mage hero and a set of
 * cards, then marks as owned every card in Cards except the obtainable ones. It then adds three
 * global skills, chained tech-tree upgrades, promo codes, encyclopedia entries and the menu
 * prefabs. Lookups throw when an id is missing, so each unit or card must be made before it is
 * looked up. MakeFlow reads GlobalSkills and GlobalSkill_Heal, so it needs this to have run first.
 * PromoCodes returns the list built here.
 */
using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using SoltaVex.Wikipedia;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Content
{
    /// <summary>
    /// The menu's data: the second hero with hero, silver and gold cards, the cards a new profile
    /// owns, global skills, tech-tree upgrades, promo codes, encyclopedia entries and the menu
    /// screens' prefabs.
    /// </summary>
    public static partial class Assets
    {
        public static List<Card> OwnedCards;
        public static List<WikipediaObject> WikiObjects;
        public static GameObject LibraryCardPrefab, DeckCardPrefab, DropPlacePrefab, DeckRowPrefab, WikiRowPrefab, ShopExplosion;
        static List<PromoCodesManager.PromoCode> promoCodes;

        static partial void MakeMenuCards();

        static partial void MakeMenuCards()
        {
            // Both lookups use First, so an id not yet in Units or Cards throws
            // InvalidOperationException rather than returning null.
            UnitObject U(string id) => Units.First(u => u.ID == id);
            Card C(string id) => Cards.First(c => c.ID == id);
            // Mage_Hero has to exist before the MageFocus card and the encyclopedia entry look it
            // up below; its pathfinding radius is set on the returned unit after creation.
            Unit("Mage_Hero", UnitFormationName.Hero, 1, 3000, 250, 2, 12, new { IsHero = true, unlockCost = 500, LoreDescription = "lore_Mage_Hero", KeyWords = new List<string> { "KWord_Human" } }).PathfindingSettings.Radius = 12;
            MakeCard<Card_HeroAbility>("TankCharge_card", Card.CardType.HERO, new { HeroID = "Tank_Hero", Units = new List<UnitObject> { U("Tank_Hero") }, IsPasive = true, BoostType = Card.BoostTypes.HP, MultiplierBoost = 0.25f }, Card.CardTier.Silver);
            // A new profile does not own these cards. The two second-tier cards name their
            // first-tier card both as needed and as needed to obtain.
            var obtainable = new List<Card>
            {
                C("FreeSwordsmen_card"),
                MakeCard<Card_HeroAbility>("MageFocus_card", Card.CardType.HERO, new { HeroID = "Mage_Hero", Units = new List<UnitObject> { U("Mage_Hero") }, IsPasive = true, BoostType = Card.BoostTypes.DMG, MultiplierBoost = 0.2f }, Card.CardTier.Silver),
                MakeCard<Card_UnitBoost>("SwordsmenHp2_card", Card.CardType.PASSIVES, new { CardNeeded = C("SwordsmenHp_card"), CardNeededToObtain = C("SwordsmenHp_card"), BoostType = Card.BoostTypes.HP, MultiplierBoost = 0.5f, Units = new List<UnitObject> { U("Swordsmen") } }, Card.CardTier.Silver),
                MakeCard<Card_FlagAmount>("ExtraFlag2_card", Card.CardType.NEUTRAL, new { CardNeeded = C("ExtraFlag_card"), CardNeededToObtain = C("ExtraFlag_card"), flagAmount = 2 }, Card.CardTier.Gold),
                MakeCard<Card_Instant>("RoyalTreasury_card", Card.CardType.INSTANT, new { AddResources = true, Resources = Cost(Gold, 500) }, Card.CardTier.Gold),
            };
            // Except drops the obtainable cards by equality and also removes duplicates from the
            // result.
            OwnedCards = Cards.Except(obtainable).ToList();
            // Each skill gets levels 1 to 3, where level n costs 20n mana, lasts 5n and has scale
            // n, with a fixed cooldown of 30. For example, level 3 costs 60 mana and lasts 15.
            foreach (string id in new[] { "GlobalSkill_FireRain", "GlobalSkill_Heal", "GlobalSkill_Lightning" })
            {
                GlobalSkills.Add(Kit.Asset<GlobalSkill>(id, new
                {
                    Name = id,
                    Levels = Enumerable.Range(1, 3).Select(level => Kit.Fill(new GlobalSkill.GlobalSkillLevel
                    {
                        Description = id + "_desc_" + level,
                        Icon = Blank.Sprite,
                        Cooldown = 30,
                        Cost = Cost(Mana, 20 * level),
                        Duration = 5 * level,
                        Scale = level,
                    })).ToList(),
                }));
            }
            // Each upgrade names the ID of its prerequisite: Lv3_Major needs Lv1 and Lv5_Major
            // needs Lv3_Major. These strings must match the ids given to Upgrade. Endless_Gold is
            // the only upgrade that is not single.
            Upgrades.Add(Upgrade("TechTree_Lv1", 200, "", true, C("WoodBoost_card")));
            Upgrades.Add(Upgrade("TechTree_Lv3_Major", 300, "TechTree_Lv1", true, C("HumanDamage_card")));
            Upgrades.Add(Upgrade("TechTree_Lv5_Major", 500, "TechTree_Lv3_Major", true, C("ExtraFlag_card")));
            Upgrades.Add(Upgrade("Endless_Gold", 100, "", false, C("GoldChest_card")));
            // The second code adds RoyalTreasury_card, which is looked up through C, so this must
            // stay after the card is made above.
            promoCodes = new List<PromoCodesManager.PromoCode>
            {
                new PromoCodesManager.PromoCode { Code = "WELCOME1000", Description = "promo_gold_desc", IsGoldBonus = true, GoldBonus = 1000 },
                new PromoCodesManager.PromoCode { Code = "TREASURY", Description = "promo_cards_desc", IsGoldBonus = true, GoldBonus = 250, IsCardBonus = true, CardBonus = new List<Card> { C("RoyalTreasury_card") } },
            };
            MakeWiki();
            MakeMenuPrefabs();
        }

        /// <summary>
        /// Returns the same list instance on each call, so a caller's changes persist. The list is
        /// null until MakeMenuCards has run.
        /// </summary>
        public static partial List<PromoCodesManager.PromoCode> PromoCodes()
        {
            return promoCodes;
        }

        /// <summary>
        /// Name and description keys come from the id, so TechTree_Lv1 gives TechTree_Lv1_Name and
        /// TechTree_Lv1_Desc. Each upgrade holds exactly one card.
        /// </summary>
        static TownHallUpgrade Upgrade(string id, int cost, string needed, bool single, Card card)
        {
            return Kit.Asset<TownHallUpgrade>(id, new
            {
                ID = id,
                Name = id + "_Name",
                Descr = id + "_Desc",
                GoldCost = cost,
                upgradeIDNeeded = needed,
                cards = new List<Card> { card },
                Icon = Blank.Sprite,
                SingleUpgrade = single,
            });
        }

        /// <summary>
        /// Encyclopedia entries: two player units, an orc boss with an ability (known to the
        /// encyclopedia only) and a wall with two levels.
        /// </summary>
        static void MakeWiki()
        {
            // This ability is attached only to the shaman's level below and is not added to
            // Abilities.
            var heal = Kit.Asset<ScriptableAbility>("ability_Shaman_Heal", new
            {
                Id = "ability_Shaman_Heal",
                Description = "ability_Shaman_Heal_desc",
                ShowInUi = true,
                Properties = Kit.Fill(new AbilityProperties { CooldownSeconds = 10, CastRange = 8 }),
            });
            // Every level gets movement speed 3 and attack range 2. The params array becomes the
            // ability list, which is empty for the wall levels.
            UnitLevel Level(string name, float health, float damage, params ScriptableAbility[] abilities) =>
                Kit.Fill(new UnitLevel { UnitName = name, Health = health, Damage = damage, MovementSpeed = 3, AttackRange = 2, Abilities = abilities.ToList() });
            // The boss has a single level with 1200 health, 40 damage and the heal ability.
            var shaman = Kit.Asset<UnitObject>("Shaman_BOSS_enemy", new
            {
                ID = "Shaman_BOSS_enemy",
                Name = "unit_Shaman_BOSS_enemy",
                LoreDescription = "lore_Shaman_BOSS_enemy",
                SoldierNumber = 1,
                KeyWords = new List<string> { "KWord_GreenSkin" },
                Levels = new List<UnitLevel> { Level("unit_Shaman_BOSS_enemy", 1200, 40, heal) },
            });
            // The wall is a BuildingObject whose two UnitLevels are the T1 and T2 tiers.
            var wall = Kit.Asset<BuildingObject>("Unit_WallT1", new
            {
                ID = "Unit_WallT1",
                Name = "building_WallT1",
                LoreDescription = "lore_Wall",
                Levels = new List<UnitLevel> { Level("building_WallT1", 1500, 0), Level("building_WallT2", 2500, 0) },
            });
            // Asset and model names are built from the unit id, so the shaman gives
            // Wiki_Shaman_BOSS_enemy with model Model_Shaman_BOSS_enemy.
            WikipediaObject Entry(WikipediaObject.WikiCategoryType type, UnitObject unit) =>
                Kit.Asset<WikipediaObject>("Wiki_" + unit.ID, new { CategoryType = type, UnitObject = unit, Model = Prefabs.Blank("Model_" + unit.ID) });
            // The wall entry is made before the others because its Model must exist to host the
            // Building component and the level visuals.
            WikipediaObject wallEntry = Entry(WikipediaObject.WikiCategoryType.BUILDING, wall);
            // Each look is one child object under the wall's model, with DisableOnEnd false.
            BuildingLevel Look(string name) => Kit.Fill(new BuildingLevel
            {
                Visuals = new List<Visual> { Kit.Fill(new Visual { GameObject = Prefabs.New(name, wallEntry.Model.transform), DisableOnEnd = false }) },
            });
            // Two looks, Wooden then Stone, give the model's Building as many levels as the wall
            // has.
            Prefabs.Part<Building>(wallEntry.Model, new { ID = "WallT1", UnitObject = wall, Levels = new List<BuildingLevel> { Look("Wooden"), Look("Stone") } });
            // The list keeps this order: two player units, the orc boss, then the wall.
            WikiObjects = new List<WikipediaObject>
            {
                Entry(WikipediaObject.WikiCategoryType.PLAYER_UNITS, Units.First(u => u.ID == "Swordsmen")),
                Entry(WikipediaObject.WikiCategoryType.PLAYER_UNITS, Units.First(u => u.ID == "Mage_Hero")),
                Entry(WikipediaObject.WikiCategoryType.ORCS, shaman),
                wallEntry,
            };
        }

        /// <summary>
        /// The rows and cards the menu screens instantiate. Buttons inside a prefab call the
        /// clone's own component.
        /// </summary>
        static void MakeMenuPrefabs()
        {
            // The animation child's click and hover sounds are off, and the card checks whether it
            // is new.
            GameObject card = UiPrefab("LibraryCard");
            GameObject anim = Prefabs.New("ui_anim", card.transform);
            anim.AddComponent<RectTransform>();
            Kit.Fill(card.AddComponent<UI_Card_Library_Prefab>(), new
            {
                obj = card,
                rectTransform = card.GetComponent<RectTransform>(),
                showBigCard = false,
                checkIfNewCard = true,
                ui_anim = Kit.Fill(anim.AddComponent<UI_Anim>(), new { soundOnClick = false, soundOnHover = false }),
            });
            LibraryCardPrefab = card;

            DeckCardPrefab = UiPrefab("DeckCard");
            Kit.Fill(DeckCardPrefab.AddComponent<UI_DeckCard_Prefab>(), new { rectTransform = DeckCardPrefab.GetComponent<RectTransform>() });

            DropPlacePrefab = UiPrefab("DropPlace");
            Kit.Fill(DropPlacePrefab.AddComponent<UI_Deck_DropPlace>());
            // The child found by name is hidden in the prefab, so each clone starts with it off.
            DropPlacePrefab.transform.Find("image").gameObject.SetActive(false);

            DeckRowPrefab = UiPrefab("DeckRow");
            var row = Kit.Fill(DeckRowPrefab.AddComponent<UI_Deck_Prefab>());
            // The listeners target the row component on the prefab, so each clone calls its own
            // copy.
            DeckRowPrefab.AddComponent<Button>().onClick.AddListener(row.EditDeck);
            DeckRowPrefab.transform.Find("deleteDeckButton").gameObject.AddComponent<Button>().onClick.AddListener(row.DestroyDeck);
            GameObject duplicate = Prefabs.New("Button_Duplicate", DeckRowPrefab.transform);
            duplicate.AddComponent<RectTransform>();
            duplicate.AddComponent<Button>().onClick.AddListener(row.DuplicateDeck);
            // The selection marker starts hidden in each clone.
            DeckRowPrefab.transform.Find("selection").gameObject.SetActive(false);

            WikiRowPrefab = UiPrefab("WikiRow");
            GameObject panel = Prefabs.New("panel", WikiRowPrefab.transform);
            panel.AddComponent<RectTransform>();
            GameObject title = Prefabs.New("title", panel.transform);
            title.AddComponent<RectTransform>();
            // The toggle sits on the row root, while the title text lives inside the panel.
            var wikiRow = Kit.Fill(WikiRowPrefab.AddComponent<UI_WikipediaObjectPrefab>(), new
            {
                panel,
                title = title.AddComponent<TMPro.TextMeshProUGUI>(),
                toggle = WikiRowPrefab.AddComponent<Toggle>(),
            });
            GameObject select = Prefabs.New("Button_Select", panel.transform);
            select.AddComponent<RectTransform>();
            select.AddComponent<Button>().onClick.AddListener(wikiRow.SelectObject);
            // The panel and its select button start hidden in each clone.
            panel.SetActive(false);

            ShopExplosion = Prefabs.Blank("ShopExplosion");
        }

        /// <summary>
        /// Adds a RectTransform so the blank object can be placed under UI canvases.
        /// </summary>
        static GameObject UiPrefab(string name)
        {
            GameObject go = Prefabs.Blank(name);
            go.AddComponent<RectTransform>();
            return go;
        }
    }
}
