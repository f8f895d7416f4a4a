/*
 * A Flag subtype that adds no members of its own.
 */
namespace SoltaVex.Citizens
{
    public class BuildingFlag : Flag
    {
    }
}
