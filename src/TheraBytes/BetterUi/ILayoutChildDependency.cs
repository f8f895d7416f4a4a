/*
 * Callbacks taking a child Transform for size changes, additions or enabling, and removal or
 * disabling.
 */
using UnityEngine;

namespace TheraBytes.BetterUi
{
    public interface ILayoutChildDependency
    {
        void ChildSizeChanged(Transform child);
        void ChildAddedOrEnabled(Transform child);
        void ChildRemovedOrDisabled(Transform child);
    }
}
