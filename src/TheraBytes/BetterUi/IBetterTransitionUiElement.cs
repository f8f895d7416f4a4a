/*
 * Exposes a UI element's list of Transitions entries as a property.
 */
using System.Collections.Generic;

namespace TheraBytes.BetterUi
{
    public interface IBetterTransitionUiElement
    {
        List<Transitions> BetterTransitions { get; }
    }
}
