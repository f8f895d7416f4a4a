using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Host.Content;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BattleBuildTests
    {
        const string M = "Canvas/MissionSelection/panel/";

        static void Until(System.Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Thread.Sleep(20);
                Play.Run("frames 1");
            }
        }

        [Fact]
        public void Explore()
        {
            var sb = new StringBuilder();
            try
            {
            Play.Start();
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            Play.Run("wait 1", "click Canvas/MainMenu/mainMenuButtons/Button_Play", "click " + M + "Button_Start");
            Until(() => GameObject.Find("HUD/Welcome") != null);
            Play.Run("wait 2", "click HUD/Welcome/panel/Button_Close");
            foreach (var c in Assets.Cards.Where(c => c is Card_Building))
            {
                c.OnCardUse();
            }
            ResourcesManager.instance.AddResource(Assets.Wood, 2000);
            ResourcesManager.instance.AddResource(Assets.Stone, 2000);
            ResourcesManager.instance.AddGold(1000);
            const string W = "Slots/Wood/Placement/LumberjackT1(Clone)";
            string Res() => string.Join(" ", new[] { "Gold_res_name", "Wood_res_name", "Stone_res_name", "Flag_res_name" }.Select(r => ResourcesManager.instance.GetPlayerResourceAmount(r))) + " flagcap=" + ResourcesManager.instance.GetCapacity(ResourceStorage.Flags);
            sb.AppendLine("start " + Res());
            Play.Run("wait 1", "click Slots/Wood", "click ActionCanvas/panel/Action0", "wait 3");
            sb.AppendLine("built " + Res());
            sb.AppendLine(Play.Run("click " + W, "show ActionCanvas/panel"));
            sb.AppendLine(Play.Run("hover ActionCanvas/panel/Action0", "show HUD/InfoBox", "unhover ActionCanvas/panel/Action0"));
            Play.Run("click ActionCanvas/panel/Action0", "wait 2");
            var lj = GameObject.Find(W).GetComponent<Building>();
            sb.AppendLine("upgraded level=" + lj.Level + " " + Res());
            Play.Run("wait 17");
            sb.AppendLine("produced " + Res() + Play.Run("show HUD/Resources/Wood_res_name"));
            Play.Run("click Slots/Stone", "click ActionCanvas/panel/Action6", "wait 2");
            sb.AppendLine("warehouse " + Res() + " main=" + ResourcesManager.instance.GetCapacity(ResourceStorage.Main));
            lj.BuildingFlag.TakeDamage(lj.BuildingFlag.AllMaxHealth / 2, null, null);
            sb.AppendLine("damaged hp=" + lj.BuildingFlag.Health + "/" + lj.BuildingFlag.AllMaxHealth);
            sb.AppendLine(Play.Run("click " + W, "hover ActionCanvas/panel/Action1", "show HUD/InfoBox", "unhover ActionCanvas/panel/Action1"));
            Play.Run("wait 6", "click " + W, "click ActionCanvas/panel/Action1");
            sb.AppendLine("repairing " + Res() + " hp=" + lj.BuildingFlag.Health);
            Play.Run("wait 20");
            sb.AppendLine("repaired " + Res() + " hp=" + lj.BuildingFlag.Health);
            Play.Run("click " + W, "click ActionCanvas/panel/Action2");
            Until(() => GameObject.Find(W) == null);
            Play.Run("wait 2");
            sb.AppendLine("destroyed " + Res());
            Play.Run("click Slots/Tower", "click ActionCanvas/panel/Action5", "click Slots/Barracks", "click ActionCanvas/panel/Action4", "click Slots/Farm", "click ActionCanvas/panel/Action7", "wait 3");
            sb.AppendLine("tower,range,gate " + Res());
            const string R = "Slots/Barracks/Placement/ArcheryRangeT1(Clone)";
            Play.Run("click " + R);
            sb.AppendLine("panel " + SoltaVex.Citizens.UI.UI_ActionCanvas.Instance.PanelEnabled + " b=" + SoltaVex.Citizens.UI.UI_ActionCanvas.Instance.building + " over=" + RaycastManager.PointerOverGameObject + " active=" + NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Count);
            Play.Run("clickat -4 4 right");
            sb.AppendLine("wp " + GameObject.Find(R).GetComponent<Building>().RecruitmentQueue.Waypoint.position + " over=" + RaycastManager.PointerOverGameObject + " panel " + SoltaVex.Citizens.UI.UI_ActionCanvas.Instance.PanelEnabled);
            sb.AppendLine(Play.Run("click " + R, "click ActionCanvas/panel/Action3", "show ActionCanvas/panel/Action3"));
            var range = GameObject.Find(R).GetComponent<Building>();
            sb.AppendLine("queued " + Res() + " q=" + range.RecruitmentQueue.Recruitments.Count + " flags=" + NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.Count);
            var act = range.Actions.First(a => a.name == "Recruit");
            sb.AppendLine("rc calls: " + act.RightClickEvent.GetType() + " canvas=" + SoltaVex.Citizens.UI.UI_ActionCanvas.Instance.PanelEnabled);
            Play.Run("wait 0.3", "click ActionCanvas/panel/Action3");
            sb.AppendLine("queued2 " + Res() + " q=" + range.RecruitmentQueue.Recruitments.Count + Play.Run("show ActionCanvas/panel/Action3"));
            Play.Run("click ActionCanvas/panel/Action3 right");
            sb.AppendLine("after right q=" + range.RecruitmentQueue.Recruitments.Count);

            sb.AppendLine("cancel " + Res());
            Play.Run("wait 8");
            sb.AppendLine("recruited " + Res());
            foreach (var f in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags)
            {
                sb.AppendLine(f.UnitStats.ID + " " + f.transform.position + " order=" + f.CurrentOrder);
            }
            File.WriteAllText("/tmp/bb/t.txt", sb.ToString());
            File.WriteAllText("/tmp/bb/log.txt", Play.Log);
            const string T = "Slots/Tower/Placement/ArrowTowerT1(Clone)";
            var archers = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.First(f => f.UnitStats.ID == "Archers");
            Play.Run("clickat " + archers.transform.position.x + " " + archers.transform.position.z, "wait 1");
            sb.AppendLine("selected " + NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Count + " mouse " + Input.mousePosition + " tower " + GameObject.Find(T).GetComponent<Collider>().bounds.center + " scr " + Camera.main.WorldToScreenPoint(GameObject.Find(T).GetComponent<Collider>().bounds.center));
            Play.Run("click " + T + " right", "wait 10");
            sb.AppendLine("garrison " + archers.Garrison + " " + archers.transform.position + " order=" + archers.CurrentOrder);
            sb.AppendLine(Play.Run("click " + T, "show ActionCanvas/panel"));
            Play.Run("click ActionCanvas/panel/Action4", "wait 1");
            sb.AppendLine("out " + archers.Garrison + " " + archers.transform.position);
            const string G = "Slots/Farm/Placement/GateT1(Clone)";
            sb.AppendLine(Play.Run("click " + G, "click ActionCanvas/panel/Action3", "show " + G));
            sb.AppendLine(Play.Run("click ActionCanvas/panel/Action3", "show " + G));
            const string H = "Slots/Townhall/Placement/Townhall(Clone)";
            Play.Run("click " + H, "click ActionCanvas/panel/Action5", "wait 2");
            sb.AppendLine("addon " + Res() + Play.Run("show " + H + "/Watchtower"));
            Play.Run("click " + H, "click ActionCanvas/panel/Action6");
            sb.AppendLine("trade " + Res());
            }
            finally
            {
            File.WriteAllText("/tmp/bb/t.txt", sb.ToString());
            File.WriteAllText("/tmp/bb/log.txt", Play.Log);
            }
            File.WriteAllText("/tmp/bb/t.txt", sb.ToString());
            File.WriteAllText("/tmp/bb/log.txt", Play.Log);
        }
    }
}
