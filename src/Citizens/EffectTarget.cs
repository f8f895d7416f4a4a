namespace SoltaVex.Citizens
{
    /// <summary>
    /// Where an ability's visual effect is placed: on the caster or at the cast position.
    /// </summary>
    public enum EffectTarget
    {
        OnSelf,
        OnPosition
    }
}
