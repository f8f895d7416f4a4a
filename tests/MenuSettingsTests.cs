using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Managers;
using Xunit;

namespace Tests
{
    public class MenuSettingsTests
    {
        [Fact]
        public void Scratch()
        {
            string data = Play.Start();
            Play.Run("wait 1");
            var cm = CardsManager.instance;
            Card card = cm.GetAllCards[0];
            Play.Start(data);
            Play.Run("wait 1");
            var cm2 = CardsManager.instance;
            Assert.True(false, $"same cm {ReferenceEquals(cm, cm2)} same list {ReferenceEquals(cm.GetAllCards, cm2.GetAllCards)} same card {ReferenceEquals(card, cm2.GetAllCards[0])} cm2null {cm2 == null}");
        }
    }
}
