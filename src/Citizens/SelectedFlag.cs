using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Empty marker on a selected flag; BattlePlayer adds it on select and destroys it on
    /// deselect.
    /// </summary>
    public class SelectedFlag : MonoBehaviour
    {
    }
}
