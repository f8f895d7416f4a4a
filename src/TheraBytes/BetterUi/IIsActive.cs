/*
 * Single read-write IsActive flag; IScreenTypeCheck builds on it.
 */
namespace TheraBytes.BetterUi
{
    public interface IIsActive
    {
        bool IsActive { get; set; }
    }
}
