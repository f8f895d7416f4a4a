using System.IO;
using System.Linq;
using System.Text;
using Host.Content;
using SoltaVex.Citizens;
using Xunit;

namespace Tests
{
    public class SquadTests
    {
        static string Flags()
        {
            var sb = new StringBuilder();
            foreach (var p in NewBattlefield.Instance.Players)
            {
                foreach (var f in p.OwnedFlags)
                {
                    sb.AppendLine($"{p.name} {f.UnitStats.ID} hp={f.Health} living={f.LivingSoldiers} pos={f.transform.position} order={f.CurrentOrder} lvl={f.CurrentLevel} xp={f.Experience} melee={f.UnitsInMeleeRange.Count} aggro={f.AggroRange.FlagsInRange.Count}");
                }
            }
            return sb.ToString();
        }

        [Fact]
        public void Explore()
        {
            Play.Start();
            Play.Run("wait 2");
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            Play.Run("wait 8");
            var sb = new StringBuilder();
            sb.AppendLine(Play.Run("show HUD/Welcome"));
            Play.Run("click HUD/Welcome/panel/Button_Close");
            for (int i = 0; i < 12; i++)
            {
                Play.Run("wait 10");
                sb.AppendLine("t=" + UnityEngine.Time.time + " missiles=" + NewBattlefield.Instance.Missiles.Count);
                sb.AppendLine(Flags());
            }
            File.WriteAllText("/tmp/squads_state.txt", sb.ToString());
            File.WriteAllText("/tmp/squads_show.txt", Play.Run("show"));
            File.WriteAllText("/tmp/squads_log.txt", Play.Log);
        }
    }
}
