/*
 * An empty MonoBehaviour component with no fields or behaviour of its own.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using UnityEngine;

namespace SoltaVex.Citizens.SaveSystem
{
    public class DestroyObject : MonoBehaviour
    {
    }
}
