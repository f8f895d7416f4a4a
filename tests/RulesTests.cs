using SoltaVex.Citizens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plain rules of the game's classes that the menus rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void GoldTextShortensLargeAmountsRoundingDown()
        {
            Assert.Equal("99999", NumberConverter.ConvertNumber(99999));
            Assert.Equal("250K", NumberConverter.ConvertNumber(250999));
            Assert.Equal("3M", NumberConverter.ConvertNumber(3400000));
        }
    }
}
