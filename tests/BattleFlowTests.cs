using System.IO;
using System.Linq;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.CardSystem;
using Xunit;

namespace Tests
{
    public class BattleFlowTests
    {
        [Fact]
        public void Explore()
        {
            Play.Start();
            Play.Run("wait 2");
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            Play.Run("wait 8", "click HUD/Welcome/panel/Button_Close");
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < 30; i++)
            {
                Play.Run("wait 10");
                var ai = NewBattlefield.Instance.GetAiBattlePlayer();
                var pl = NewBattlefield.Instance.GetPlayerBattlePlayer();
                sb.AppendLine($"{Clock.Instance.GetTime()} ai={ai.OwnedFlags.Count} pl={pl.OwnedFlags.Count} fate={FateManager.instance.FatePoints}/{FateManager.instance.currentLevel} toUnlock={FateManager.instance.CardsToUnlock} ended={GameStateManager.Instance.IsGameEnded} paused={GameStateManager.Instance.Paused}");
            }
            foreach (var f in NewBattlefield.Instance.GetAiBattlePlayer().OwnedFlags.ToList().Concat(NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags))
            {
                sb.AppendLine($"{f.UnitStats.ID} at {f.transform.position} target={f.Target} obj={(f.ObjectTarget ? f.ObjectTarget.name + "@" + f.ObjectTarget.transform.position : "none")} hp={f.Health} alive={f.IsAlive} soldiers={f.LivingSoldiers}");
            }
            File.WriteAllText("/tmp/flow/timeline.txt", sb.ToString());
            File.WriteAllText("/tmp/flow/show2.txt", Play.Run("show"));
            File.WriteAllText("/tmp/flow/log.txt", Play.Log);
        }
    }
}
