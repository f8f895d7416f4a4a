using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Host.Content;
using SoltaVex.Citizens;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SquadTests
    {
        static BattlePlayer StartMap()
        {
            Play.Start();
            SoltaVex.Citizens.Managers.SettingsManager.Instance.ResetKeyBindings();
            Play.Run("wait 2");
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            Play.Run("wait 8", "click HUD/Welcome/panel/Button_Close");
            UnityEngine.Random.InitState(7);
            return NewBattlefield.Instance.GetPlayerBattlePlayer();
        }

        static Flag Spawn(BattlePlayer side, string unit, float x, float z)
        {
            Flag flag = side.SpawnArea.SpawnFlag(Assets.Units.First(u => u.ID == unit), new Vector3(x, 0, z), false, false);
            flag.SpawnUnit(50);
            return flag;
        }

        static string At(Vector3 p, string extra = "")
        {
            return string.Format(CultureInfo.InvariantCulture, "clickat {0} {1} {2}", p.x, p.z, extra);
        }

        static string Flags()
        {
            var sb = new StringBuilder();
            foreach (var p in NewBattlefield.Instance.Players)
            {
                foreach (var f in p.OwnedFlags)
                {
                    sb.AppendLine($"{p.name} {f.UnitStats.ID} sel={f.IsSelected} hp={f.Health} living={f.LivingSoldiers} pos={f.transform.position} tgt={f.Target} order={f.CurrentOrder} lvl={f.CurrentLevel} xp={f.Experience} guard={f.GuardMode}");
                }
            }
            return sb.ToString();
        }

        static string Sel() => string.Join(",", NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Values.Select(f => f.UnitStats.ID + "@" + f.transform.position.x.ToString("F0")));

        static void ClickUi(GameObject go)
        {
            UnityEngine.EventSystems.PointerInput.Click(go);
            Play.Run("frames 1");
        }

        [Fact]
        public void ExploreFight()
        {
            var sb = new StringBuilder();
            BattlePlayer player = StartMap();
            BattlePlayer enemy = NewBattlefield.Instance.GetAiBattlePlayer();
            var hits = new System.Collections.Generic.List<string>();
            ActionsManager.instance.Combat.onUnitTakeDamageCallback += (t, d, amt, type) => hits.Add($"{UnityEngine.Time.time:F1} {t.UnitStats.ID} <- {(d == null ? "null" : d.UnitStats.ID)} {amt} {type.Id} dealerTotal={(d == null ? 0 : d.TotalUnitDamage)}");
            GameObject.Find("Slots/Tower").GetComponent<SoltaVex.Citizens.Buildings.BuildingSlot>().Build(Assets.Buildings.First(x => x.ID == "ArrowTowerT1"));
            Play.Run("wait 2");
            Flag sw = Spawn(player, "Swordsmen", -22, 16), ar = Spawn(player, "Archers", -30, 12), kn = Spawn(player, "Knights", -22, -4);
            Flag br = Spawn(enemy, "Brigand_enemy", -22, 30);
            int gold = SoltaVex.Citizens.Resources.ResourcesManager.instance.GetGoldAmount();
            bool stunned = false, charged = false;
            for (int i = 0; i < 40; i++)
            {
                Play.Run("wait 0.5");
                stunned |= br != null && br.StatusEffects.Any(x => x.Id == "Stunned");
                charged |= kn != null && kn.StatusEffects.Any(x => x.Id == "Charge");
                sb.AppendLine($"t={UnityEngine.Time.time:F1} missiles={NewBattlefield.Instance.Missiles.Count(m => m.IsActive)} stunned={stunned} charged={charged}");
                sb.AppendLine(Flags());
            }
            sb.AppendLine("gold " + gold + " -> " + SoltaVex.Citizens.Resources.ResourcesManager.instance.GetGoldAmount());
            sb.AppendLine(string.Join("\n", hits));
            File.WriteAllText("/tmp/squads_fight.txt", sb.ToString());
            File.WriteAllText("/tmp/squads_show.txt", Play.Run("show"));
            File.WriteAllText("/tmp/squads_log.txt", Play.Log);
        }

        [Fact]
        public void Explore()
        {
            var sb = new StringBuilder();
            BattlePlayer player = StartMap();
            Flag a = Spawn(player, "Swordsmen", -26, -2), b = Spawn(player, "Swordsmen", -16, -2), c = Spawn(player, "Archers", -21, -8);
            Play.Run("wait 2");
            sb.AppendLine(string.Join(" ", new[] { a, b, c }.Select(f => Camera.main.WorldToScreenPoint(f.transform.position).ToString())));
            Play.Run(At(a.SubUnits[1].transform.position));
            sb.AppendLine("1 " + Sel() + Play.Run("show HUD/UnitPanel", "show HUD/MiniUnitPanel"));
            Play.Run("hold LeftShift", At(c.transform.position), "release LeftShift");
            sb.AppendLine("2 " + Sel() + Play.Run("show HUD/UnitPanel/unitName"));
            Play.Run("key Tab");
            sb.AppendLine("3 " + Sel() + Play.Run("show HUD/UnitPanel/unitName"));
            Play.Run("hold LeftControl", "key Alpha1", "release LeftControl", At(new Vector3(-21, 0, 2)));
            sb.AppendLine("4 " + Sel());
            Play.Run("key Alpha1");
            sb.AppendLine("5 " + Sel());
            ClickUi(b.UnitUi.gameObject);
            ClickUi(b.UnitUi.gameObject);
            sb.AppendLine("6 " + Sel());
            Play.Run("wait 0.5", At(new Vector3(-20, 0, -4), "right"), "wait 6");
            sb.AppendLine("7 " + Sel() + "\n" + Flags());
            Play.Run("click HUD/Formation/Button_Open", "click HUD/Formation/formationsPanel/Formation1", "wait 4");
            sb.AppendLine("8 " + Sel() + "\n" + Flags());
            Play.Run("click HUD/UnitPanel/panel/Button_MoveAndAttack", At(new Vector3(-24, 0, 0), "right"), "wait 0.5");
            sb.AppendLine("9 " + Sel() + "\n" + Flags());
            Play.Run("click HUD/UnitPanel/panel/Button_UnitStop", "wait 1");
            sb.AppendLine("10 " + Sel() + "\n" + Flags());
            Play.Run("click HUD/UnitPanel/panel/Button_ReturnToBarrack", "click HUD/UnitPanel/panel/Button_Stance", "wait 1");
            sb.AppendLine("11 " + Sel() + "\n" + Flags() + Play.Run("show HUD/UnitPanel"));
            File.WriteAllText("/tmp/squads_state.txt", sb.ToString());
            File.WriteAllText("/tmp/squads_log.txt", Play.Log);
        }
    }
}
