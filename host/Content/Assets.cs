/*
 * Builds every data asset the game reads at start and keeps each one in a public static field or
 * list that later steps and other code look up by id. Make must run before anything reads these
 * fields. It resets the mixer cache and creates fresh lists, so each call starts empty. The
 * partial Make steps then fill those lists in a fixed order, because later steps look up what
 * earlier ones registered. Mixer hands out named groups of one shared AudioMixer, and
 * CardsManagerData assembles the card manager's values from the finished lists.
 */
using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Levels;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Audio;

namespace Host.Content
{
    /// <summary>
    /// The data assets the code loads, with the ids it names, in their plainest form: a few
    /// resources, units, buildings, cards, one map with waves, skills and upgrades.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>
        /// Only Map1 and Map2 get MapObjects in MakeMaps; the other names here are scene names
        /// alone.
        /// </summary>
        public static readonly string[] MapScenes = { "Map1", "Map2", "Map6", "Map8" };

        public static Level TutorialLevel;
        /// <summary>
        /// The resources are kept as separate fields so the Make steps can pass them straight to
        /// Cost and to card values; Resources lists them in this same order.
        /// </summary>
        public static Resource Gold, Flag, Wood, Stone, Iron, Mana;
        public static List<Resource> Resources;
        public static List<DamageType> DamageTypes;
        public static List<UnitObject> Units;
        public static List<Building> Buildings;
        public static List<MapObject> Maps;
        public static List<Card> Cards;
        public static List<TownHallUpgrade> Upgrades;
        public static List<GlobalSkill> GlobalSkills;
        public static List<ChaosOption> ChaosOptions;
        public static VisualEffectsManager.Library EffectsLibrary;
        /// <summary>
        /// Keyed by group name, so repeated Mixer calls with the same name return the same group
        /// object.
        /// </summary>
        static readonly Dictionary<string, AudioMixerGroup> mixers = new Dictionary<string, AudioMixerGroup>();
        static AudioMixer mixer;

        /// <summary>
        /// Makes every asset; called once per start, before the boot scene loads.
        /// </summary>
        public static void Make()
        {
            // Clearing before the mixer is replaced keeps groups tied to the previous AudioMixer
            // from being handed out again.
            mixers.Clear();
            mixer = new AudioMixer();
            // Prefabs come first because the damage types, the effects library and the units below
            // reference Prefabs fields such as DamageNumber and Soldier.
            Prefabs.Make();
            TutorialLevel = Kit.Asset<Level>("Tutorial", new { LevelID = "Tutorial", LevelName = "Tutorial" });
            Gold = Res("Gold_res_name", ResourceStorage.Main);
            Flag = Res("Flag_res_name", ResourceStorage.Flags);
            Wood = Res("Wood_res_name", ResourceStorage.Main);
            Stone = Res("Stone_res_name", ResourceStorage.Main);
            Iron = Res("Iron_res_name", ResourceStorage.Main);
            Mana = Res("Mana_res_name", ResourceStorage.Mana);
            Resources = new List<Resource> { Gold, Flag, Wood, Stone, Iron, Mana };
            DamageTypes = new List<DamageType>
            {
                Kit.Asset<DamageType>("StandardPlayer", new { Id = "StandardPlayer", DamageNumberPrefab = Prefabs.DamageNumber }),
                Kit.Asset<DamageType>("StandardEnemy", new { Id = "StandardEnemy", DamageNumberPrefab = Prefabs.DamageNumber }),
                Kit.Asset<DamageType>("Fire", new { Id = "Fire", DamageNumberPrefab = Prefabs.DamageNumber }),
                Kit.Asset<DamageType>("KWord_Fire", new { Id = "KWord_Fire", DamageNumberPrefab = Prefabs.DamageNumber }),
            };
            // Most slots get a blank object named after the slot; GoldBag, Range2D and
            // ChargePrefab reuse prefabs that Prefabs.Make already built.
            EffectsLibrary = Kit.Fill(new VisualEffectsManager.Library(), new
            {
                TroopHit = Prefabs.Blank("TroopHit"),
                BuildEffect = Prefabs.Blank("BuildEffect"),
                DestroyBuildingEffect = Prefabs.Blank("DestroyBuildingEffect"),
                Angel = Prefabs.Blank("Angel"),
                AttackEffect = Prefabs.Blank("AttackEffect"),
                LevelUpEffect = Prefabs.Blank("LevelUpEffect"),
                GoldBag = Prefabs.GoldBag,
                SubunitUpgrade = Prefabs.Blank("SubunitUpgrade"),
                Range2D = Prefabs.Range2D,
                ChargePrefab = Prefabs.CallOut,
            });
            // The lists must exist before the steps below, because the Unit, Building and MakeCard
            // helpers append to them as they build.
            Units = new List<UnitObject>();
            Buildings = new List<Building>();
            Cards = new List<Card>();
            Upgrades = new List<TownHallUpgrade>();
            GlobalSkills = new List<GlobalSkill>();
            ChaosOptions = new List<ChaosOption>();
            // The order matters: MakeBuildings' barracks look up units by id, MakeCards looks up
            // units, and MakeBuildingActions looks up buildings and adds cards.
            MakeUnits();
            MakeBuildings();
            MakeCards();
            MakeBuildingActions();
            MakeMenuCards();
            MakeMaps();
            MakeMods();
            MakeChaos();
            MakeSquads();
            MakeExtras();
            MakeFlow();
        }

        static Resource Res(string name, ResourceStorage storage)
        {
            // The one name is used for the asset, its Name and its SpriteName; for example,
            // Res("Wood_res_name", Main) gives a Main-storage resource named "Wood_res_name" with
            // the blank sprite.
            return Kit.Asset<Resource>(name, new { Name = name, SpriteName = name, Sprite = Blank.Sprite, Storage = storage });
        }

        /// <summary>
        /// A mixer group of the one mixer (its volumes are the settings' mixer values).
        /// </summary>
        public static AudioMixerGroup Mixer(string name)
        {
            // Groups are created lazily on first request and tied to the mixer made in Make.
            if (!mixers.TryGetValue(name, out AudioMixerGroup group))
            {
                group = new AudioMixerGroup { audioMixer = mixer, name = name };
                mixers[name] = group;
            }
            return group;
        }

        public static partial List<PromoCodesManager.PromoCode> PromoCodes();

        static partial void MakeUnits();

        static partial void MakeBuildings();

        static partial void MakeCards();

        static partial void MakeMods();

        /// <summary>
        /// CardsManager's inspector data: tiers (Bronze, Silver, Gold), heroes, the basic deck and
        /// the cards an endless battle's fate draws add (each up to its number of copies).
        /// </summary>
        public static object CardsManagerData()
        {
            // Tank_Hero is the first unit MakeUnits adds, so this resolves to Tank_Hero.
            UnitObject hero = Units.FirstOrDefault(u => u.IsHero);
            // Each id must match a card made by MakeCards, because First throws when no card
            // matches.
            string[] start = { "LumberjackT1_card", "StonecutterT1_card", "SwordsmenBarracksT1_card" };
            // StartingCards has the three start cards plus three null slots, six entries in all.
            // Cards holds every other card that has no HeroID or whose HeroID matches the hero's.
            var basic = new Deck
            {
                Guid = "basic",
                Name = "Text_BasicDeckTitle",
                Hero = hero,
                StartingCards = start.Select(id => Cards.First(c => c.ID == id)).Concat(new Card[3]).ToList(),
                Cards = Cards.Where(c => !start.Contains(c.ID) && (string.IsNullOrEmpty(c.HeroID) || c.HeroID == hero.ID)).ToList(),
            };
            // Each endless-mode pair is a card id and its copy limit; for example, GoldChest_card
            // can be added up to 10 times and ExtraFlag_card up to 3.
            return new
            {
                GameCards = Cards,
                CardTiers = new[] { Card.CardTier.Bronze, Card.CardTier.Silver, Card.CardTier.Gold }
                    .Select(t => new CardTier { Tier = t, Border = Blank.Sprite, Back = Blank.Sprite }).ToList(),
                Heroes = Units.Where(u => u.IsHero).ToList(),
                unlockedHeroes = new List<UnitObject> { hero },
                unlockedCards = new List<Card>(OwnedCards),
                BasicHero = hero,
                BasicDeck = basic,
                ActiveDeck = new Deck { Name = "" },
                Decks = new List<Deck> { basic },
                EndlessModeCards = new[] { ("GoldChest_card", 10), ("Supplies_card", 10), ("ExtraFlag_card", 3), ("HumanDamage_card", 3), ("WoodBoost_card", 3) }
                    .Select(c => new EndlessModeCard { Card = Cards.First(x => x.ID == c.Item1), MaxAmount = c.Item2 }).ToList(),
            };
        }
    }
}
