/*
 * Read-write name of the screen configuration an object is tied to.
 */
namespace TheraBytes.BetterUi
{
    public interface IScreenConfigConnection
    {
        string ScreenConfigName { get; set; }
    }
}
