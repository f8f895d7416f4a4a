/*
 * Declares KeyCodeName, a class with no fields or methods.
 */
using UnityEngine;
using TMPro;
using SoltaVex.Citizens.LocalizationSystem;

namespace SoltaVex.Citizens
{
    public class KeyCodeName
    {
    }
}
