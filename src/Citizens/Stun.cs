/*
 * An AbilityBase subtype with no added members; all of its behaviour is inherited.
 */
namespace SoltaVex.Citizens
{
    public class Stun : AbilityBase
    {

    }
}
