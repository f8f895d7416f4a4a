using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// On Map1, reached through mission selection: selecting and ordering squads, a
    /// scripted fight beside an arrow tower, the hero's abilities and two global-skill casts.
    /// </summary>
    public class SquadTests
    {
        readonly List<(Flag target, Flag dealer, float amount, string type, float dealerDamage)> hits = new();

        /// <summary>
        /// The tutorial's pause menu to the main menu (with a promo code's gold and a new deck of the
        /// given starting cards, if any), mission selection with Map1, the welcome panel closed;
        /// random numbers seeded; every hit recorded.
        /// </summary>
        BattlePlayer ToMap(params string[] deck)
        {
            Play.Start();
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            const string M = "click Canvas/MissionSelection/panel/";
            Play.Run("wait 1");
            if (deck.Length > 0)
            {
                Play.Run("type Canvas/PromoCodes/inputField WELCOME1000", "click Canvas/PromoCodes/Button_Confirm");
                Play.NewDeck(deck);
            }
            Play.Run("click Canvas/MainMenu/mainMenuButtons/Button_Play", M + "MapList/Map1", deck.Length > 0 ? M + "Decks/MissionDeck(Clone)[1]" : "", M + "Button_Start");
            Until(() => GameObject.Find("HUD/Welcome/panel") != null);
            Play.Run("wait 1", "click HUD/Welcome/panel/Button_Close");
            UnityEngine.Random.InitState(7);
            ActionsManager.instance.Combat.onUnitTakeDamageCallback += (t, d, amount, type) => hits.Add((t, d, amount, type.Id, d == null ? 0 : d.TotalUnitDamage));
            return NewBattlefield.Instance.GetPlayerBattlePlayer();
        }

        /// <summary>
        /// Frames at wall-clock pace (the loading scene awaits in real time) until done.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Thread.Sleep(20);
                Play.Run("frames 1");
            }
            Assert.True(done());
        }

        static Flag Spawn(BattlePlayer side, string unit, float x, float z)
        {
            Flag flag = side.SpawnArea.SpawnFlag(Assets.Units.First(u => u.ID == unit), new Vector3(x, 0, z), false, false);
            flag.SpawnUnit(50);
            return flag;
        }

        static string At(Vector3 p, string button = "")
        {
            return string.Format(CultureInfo.InvariantCulture, "clickat {0} {1} {2}", p.x, p.z, button);
        }

        static Flag[] Selected(BattlePlayer player) => player.ActiveFlags.Values.ToArray();

        static int Gold => ResourcesManager.instance.GetGoldAmount();

        /// <summary>
        /// The unit bar over a flag is one of many pooled "UnitUi(Clone)" objects, so it is
        /// clicked by reference.
        /// </summary>
        static void ClickBar(Flag flag)
        {
            PointerInput.Click(flag.UnitUi.gameObject);
            Play.Run("frames 1");
        }

        /// <summary>
        /// A soldier click, Shift, Tab, Ctrl+1 and 1, a double click on a unit bar; moves in
        /// a single and a double line, move-and-attack, stop, return to barracks and guard stance;
        /// the unit and mini panels show the squad's numbers; a refill beside a barracks.
        /// </summary>
        [Fact]
        public void SquadsAreSelectedGroupedAndOrdered()
        {
            BattlePlayer player = ToMap();
            Flag a = Spawn(player, "Swordsmen", -26, -2), b = Spawn(player, "Swordsmen", -16, -2), c = Spawn(player, "Archers", -21, -8);
            Play.Run("wait 2", At(a.SubUnits[1].transform.position));
            Assert.Equal(new[] { a }, Selected(player));
            string panels = Play.Run("show HUD/UnitPanel", "show HUD/MiniUnitPanel");
            Assert.Contains("HUD/UnitPanel/panel/unitName : \"Swordsmen\"", panels);
            Assert.Contains("HUD/UnitPanel/panel/flagAmountText : \"8/8\"", panels);
            Assert.Contains("HUD/UnitPanel/panel/statText_Hp : \"480/480\"", panels);
            Assert.Contains("HUD/MiniUnitPanel/panel/statText_Attack : \"80\"", panels);

            Play.Run("hold LeftShift", At(c.transform.position), "release LeftShift", "key Tab");
            Assert.Equal(new[] { a, c }, Selected(player));
            Assert.Contains("\"Archers\"", Play.Run("show HUD/UnitPanel/panel/unitName"));
            Play.Run("hold LeftControl", "key Alpha1", "release LeftControl", At(new Vector3(-21, 0, 2)));
            Assert.Empty(Selected(player));
            Play.Run("key Alpha1");
            Assert.Equal(new[] { a, c }, Selected(player));
            ClickBar(b);
            ClickBar(b);
            Assert.Equal(new[] { b, a }, Selected(player));

            // A single line sets the two squads side by side across their way.
            Vector3 goal = new Vector3(-20, 0, -4), way = (goal - b.transform.position).normalized;
            Play.Run("wait 0.5", At(goal, "right"), "wait 5");
            Assert.True(Vector3.Distance(b.transform.position, goal) < 1.5f);
            Assert.All(b.SubUnits, s => Assert.True(Vector3.Distance(s.transform.position, b.transform.position) < 4));
            Assert.True(Mathf.Abs(Vector3.Dot((a.Target - b.Target).normalized, way)) < 0.2f);
            // A double line re-forms them where they are and puts one behind the other.
            Play.Run("click HUD/Formation/Button_Open", "click HUD/Formation/formationsPanel/Formation1", "wait 3");
            Assert.All(new[] { a, b }, f => Assert.True(Vector3.Distance(f.transform.position, goal) < 7));
            goal = new Vector3(-24, 0, 0);
            way = (goal - b.transform.position).normalized;
            Play.Run(At(goal, "right"));
            Assert.True(Mathf.Abs(Vector3.Dot((a.Target - b.Target).normalized, way)) > 0.95f);

            Play.Run("wait 3", "click HUD/UnitPanel/panel/Button_MoveAndAttack", At(new Vector3(-18, 0, -6), "right"));
            Assert.Equal(new[] { "MoveAndAttack", "MoveAndAttack" }, new[] { a.CurrentOrder, b.CurrentOrder });
            Play.Run("wait 0.5", "click HUD/UnitPanel/panel/Button_UnitStop");
            Assert.Equal(("", "MoveAndAttack"), (b.CurrentOrder, a.CurrentOrder));
            Assert.True(Vector3.Distance(b.Target, b.transform.position) < 0.01f);
            Play.Run("click HUD/UnitPanel/panel/Button_ReturnToBarrack", "click HUD/UnitPanel/panel/Button_Stance");
            Assert.Equal(GameObject.Find("Player/SpawnArea").transform.position, b.Target);
            Assert.True(b.GuardMode);
            string stance = Play.Run("show HUD/UnitPanel");
            Assert.Contains("HUD/UnitPanel/panel/stance_Guard", stance);
            Assert.DoesNotContain("HUD/UnitPanel/panel/stance_Attack", stance);

            // Refill: the archers, a soldier short, are refused away from a barracks and refilled
            // inside its area for an eighth of their cost (50 / 8 = 6 gold).
            BuildingsManager.instance.GetBuildingSlot("Farm").Build(Assets.Buildings.First(x => x.ID == "SwordsmenBarracksT1"));
            Play.Run("wait 2", At(c.SubUnits[1].transform.position));
            c.DebugRemoveUnit();
            ResourcesManager.instance.AddResource(Assets.Gold, 50);
            int gold = Gold;
            const string Refill = "click HUD/UnitPanel/panel/recruitNewUnitButton", Count = "show HUD/UnitPanel/panel/flagAmountText";
            Assert.Contains("\"7/8\"", Play.Run("wait 0.5", Refill, "wait 0.5", Count));
            Assert.Equal(gold, Gold);
            Assert.Contains("\"8/8\"", Play.Run(At(new Vector3(8, 0, -10), "right"), "wait 9", Refill, "wait 0.5", Count));
            Assert.Equal(gold - 6, Gold);

            // Move-and-attack onto an enemy squad is the order of every selected squad.
            Flag foe = Spawn(NewBattlefield.Instance.GetAiBattlePlayer(), "Brigand_enemy", -20, 14);
            ClickBar(a);
            ClickBar(a);
            Play.Run("wait 1", "click HUD/UnitPanel/panel/Button_MoveAndAttack", At(foe.SubUnits[1].transform.position, "right"));
            Assert.Equal(new[] { "MoveAndAttack", "MoveAndAttack" }, new[] { a.CurrentOrder, b.CurrentOrder });
        }

        /// <summary>
        /// Shieldbearers, archers and charging knights (recruited at their hall, whose card a deck
        /// takes) meet brigands beside a new arrow tower: every arrow of the archers' first volley
        /// flies and their missiles kill with no exception, damage follows the brigands' defence
        /// against humans and the charge bonus, the charge stuns, the shieldbearers parry every blow
        /// and strike back, the brigands die and drop gold that is picked up, and the shieldbearers
        /// reach their second level.
        /// </summary>
        [Fact]
        public void SquadsFightWithMissilesATowerChargeAndParry()
        {
            BattlePlayer player = ToMap("Knight Hall");
            Play.Run("click Slots/Barracks", "click ActionCanvas/panel/Action0", "wait 1.5", "click Slots/Barracks/Placement/KnightsBarracksT1(Clone)",
                "clickat -22 -4 right", "click ActionCanvas/panel/Action3", "wait 10");
            Flag kn = player.OwnedFlags.Single(f => f.Id == "Knights");
            BuildingsManager.instance.GetBuildingSlot("Tower").Build(Assets.Buildings.First(x => x.ID == "ArrowTowerT1"));
            Play.Run("wait 2");
            Flag tower = BuildingsManager.instance.GetBuildingSlot("Tower").Building.BuildingFlag;
            Flag sh = Spawn(player, "Shieldbearers", -22, 16), ar = Spawn(player, "Archers", -30, 12);
            Flag br = Spawn(NewBattlefield.Instance.GetAiBattlePlayer(), "Brigand_enemy", -22, 30);
            int gold = Gold, shot = 0, logged = Play.Log.Length;
            ActionsManager.instance.Combat.onSubUnitDieCallback += (s, killer) => shot += killer == ar ? 1 : 0;
            bool flying = false, stunned = false, charged = false, parried = false;
            Vector3 fell = br.transform.position;
            for (int i = 0; i < 450 && br != null; i++)
            {
                Play.Run("frames 1");
                // All eight arrows of the archers' first volley fly (the banner carrier shoots none).
                flying |= ar.CurrentVolleyCount == 1 && NewBattlefield.Instance.Missiles.Count(m => m.IsActive && m.OwnerFlag == ar) == 8;
                fell = br != null ? br.transform.position : fell;
                stunned |= br != null && br.StatusEffects.Any(s => s.Id == "Stunned");
                charged |= kn.StatusEffects.Any(s => s.Id == "Charge");
                parried |= UnityEngine.Object.FindObjectsOfType<TMP_Text>().Any(t => t.text == "Parry!");
            }
            // The knights walk onto the brigands' last place, where the gold fell.
            ClickBar(kn);
            Play.Run("wait 0.5", At(fell, "right"), "wait 3");

            Assert.True(br == null);
            Assert.True(flying && charged && stunned && parried);
            Assert.Contains(hits, h => h.target == br && h.dealer == tower && h.amount == 25);
            Assert.Contains(hits, h => h.dealer == ar && h.type == "StandardPlayer");
            Assert.True(shot > 0, "soldiers killed by the archers' missiles: " + shot);
            Assert.DoesNotContain("Exception", Play.Log.Substring(logged));
            // The shieldbearers' counter-attacks (30) lose half as well.
            Assert.All(hits.Where(h => (h.dealer == sh || h.dealer == ar) && ReferenceEquals(h.target, br)), h => Assert.Contains(h.amount, new[] { Math.Ceiling(h.dealerDamage / 2), 15 }));
            Assert.Contains(hits, h => h.dealer == sh && h.amount == 15);
            Assert.Contains(hits, h => h.dealer == kn && h.amount == Math.Ceiling(h.dealerDamage * 1.5));
            Assert.DoesNotContain(hits, h => h.target == sh);
            Assert.Equal(gold + 40, Gold);
            Assert.Equal((1, 560f), (sh.CurrentLevel, sh.Health));
        }

        /// <summary>
        /// The hero's four skill buttons (a summon on a position, a heal on an ally, a stun
        /// and burn on an enemy, a war cry that re-casts on its own for a modifier and gold), a
        /// right click that cancels aiming, its lifesteal; the fire rain and lightning global
        /// skills, taught at the Townhall and cast from their slots, hurt the enemies inside them
        /// and go away after their time.
        /// </summary>
        [Fact]
        public void HeroAbilitiesAndGlobalSkillCastsDoWhatTheirDataSays()
        {
            BattlePlayer player = ToMap();
            BattlePlayer enemy = NewBattlefield.Instance.GetAiBattlePlayer();
            Play.Run("wait 2", "click HUD/Hero");
            Flag hero = UnitsManager.instance.HeroFlag;
            Assert.Equal(new[] { hero }, Selected(player));
            string skills = Play.Run("show HUD/UnitPanel/panel/skillsPanel");
            Assert.All(Enumerable.Range(1, 3), i => Assert.Contains("Skill" + i + "/panel/button : button", skills));
            const string Skill = "click HUD/UnitPanel/panel/skillsPanel/Skill";

            Play.Run("wait 0.5", At(new Vector3(-22, 0, -4), "right"), "wait 5");
            Spawn(enemy, "Orc_Warrior_enemy", -24, 8);
            Spawn(enemy, "Orc_Warrior_enemy", -18, 8);
            Play.Run("wait 4");
            float taken = hits.Where(h => h.target == hero).Sum(h => h.amount);
            Assert.True(taken > 0 && hero.Health > hero.HealthToNextUnit - taken);

            Play.Run(Skill + "1/panel/button", At(hero.transform.position + new Vector3(4, 0, 0), "right"), "wait 0.2");
            Assert.False(TargetingManager.Instance.IsTargetingGlobal);
            Assert.Equal(0, hero.Abilities[0].Cooldown);
            Play.Run(Skill + "1/panel/button", At(hero.transform.position + new Vector3(-4, 0, 4)));
            Flag guard = hero.Summons.Single().Flag;
            Assert.Equal(("Swordsmen", player), (guard.UnitStats.ID, guard.OwnerPlayer));
            Assert.True(hero.Health < hero.HealthToNextUnit);
            Play.Run(Skill + "2/panel/button", At(hero.transform.position));
            Assert.Equal(hero.HealthToNextUnit, hero.Health);

            // The war cry comes the way a hero card gives an ability.
            hero.AddAbility(Assets.Abilities.First(a => a.Id == "Skill_WarCry"), false);
            Play.Run("click HUD/Hero");
            int gold = Gold;
            Play.Run(Skill + "4/panel/button", "wait 0.1");
            Assert.Contains(hero.StatModifiers, m => m.Id == "WarCry");
            Assert.Contains(guard.StatModifiers, m => m.Id == "WarCry");
            Assert.Equal(gold + 10, Gold);
            Play.Run("wait 6");
            Assert.Equal(gold + 30, Gold);
            Assert.Empty(TickAbilityManager.Instance.AbilityInstances);
            Play.Run("wait 6");
            Assert.DoesNotContain(hero.StatModifiers, m => m.Id == "WarCry");

            // The brigands resist fire by half: the burn of 20 a second hits for 10, three times.
            Flag far = Spawn(enemy, "Brigand_enemy", -40, 20);
            Play.Run(Skill + "3/panel/button", At(far.transform.position), "wait 0.1");
            Assert.Contains(far.StatusEffects, s => s.Id == "Stunned");
            Play.Run("wait 6");
            Assert.DoesNotContain(far.StatusEffects, s => s.Id == "Stunned");
            Assert.Equal(new[] { 10f, 10f, 10f }, hits.Where(h => h.target == far).Select(h => h.amount));
            Assert.All(hits.Where(h => h.target == far), h => Assert.Equal("Fire", h.type));

            Flag target = Spawn(enemy, "Brigand_enemy", -40, 40);
            // The Townhall's actions teach the fire rain and the lightning; their slots cast them.
            Play.Run("click Slots/Townhall", "click ActionCanvas/panel/Action2", "click Slots/Townhall", "click ActionCanvas/panel/Action4");
            hits.Clear();
            Play.Run("click HUD/GlobalSkills/Skill1/panel/button", At(target.transform.position), "click HUD/GlobalSkills/Skill2/panel/button", At(target.transform.position));
            Assert.NotNull(GameObject.Find("FireRain(Clone)"));
            Assert.NotNull(GameObject.Find("Pylon(Clone)"));
            Play.Run("wait 12");
            Assert.Null(GameObject.Find("FireRain(Clone)"));
            Assert.Null(GameObject.Find("Pylon(Clone)"));
            Assert.Equal(5, hits.Count(h => h.target == target && h.type == "KWord_Fire"));
            Assert.Contains(hits, h => h.target == target && h.type == "StandardPlayer" && h.amount == 8);
        }
    }
}
