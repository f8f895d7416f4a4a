using System.IO;
using System.Linq;
using Host.Content;
using SoltaVex.Citizens;
using Xunit;

namespace Tests
{
    public class ChaosTests
    {
        [Fact]
        public void Explore()
        {
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"WelcomePanel\":1,\"Twitch_AutoLogin\":1,\"Twitch_VoteTime\":10}");
            Play.Start(data);
            Play.Run("wait 2");
            ChaosModeManager.instance.IsOn = true;
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            Play.Run("wait 8");
            File.WriteAllText("/tmp/chaos/show1.txt", Play.Run("show"));
            Play.Run("wait 54");
            File.WriteAllText("/tmp/chaos/show2.txt", Play.Run("show HUD/Chaos"));
            Play.Run("twitch anna !vote 2", "twitch bob !vote 2", "twitch carl !vote 1", "twitch dora !join def");
            File.WriteAllText("/tmp/chaos/show3.txt", Play.Run("show HUD/Chaos"));
            Play.Run("wait 12");
            File.WriteAllText("/tmp/chaos/show4.txt", Play.Run("show HUD/Chaos"));
            Play.Run("click HUD/Chaos/panel/Card0/button", "wait 3");
            File.WriteAllText("/tmp/chaos/show5.txt", Play.Run("show"));
            File.WriteAllText("/tmp/chaos/log.txt", Play.Log);
        }
    }
}
