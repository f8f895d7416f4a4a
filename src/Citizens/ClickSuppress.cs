/*
 * Declares a component with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ClickSuppress : MonoBehaviour
    {
    }
}
