/*
 * An AbilityBase subtype that adds only a public string Prop field.
 */
namespace SoltaVex.Citizens
{
    public class SelfHeal : AbilityBase
    {
        public string Prop;
    }
}
