using System.IO;
using System.Linq;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScratchExtras
    {
        [Fact]
        public void Scratch()
        {
            var sb = new System.Text.StringBuilder();
            try {
            Play.Start();
            Play.Run("wait 2");
            AudioSource music = SoundManager.Instance.MusicSource;
            sb.AppendLine("music " + music.volume + " " + music.clip);
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            for (int i = 0; i < 200; i++) { Play.Run("frames 1"); sb.AppendLine(i + " " + music.volume + " " + music.clip?.name); }
            } finally { File.WriteAllText("/tmp/ex/out.txt", sb.ToString()); File.WriteAllText("/tmp/ex/log.txt", Play.Log); }
        }
    }
}
