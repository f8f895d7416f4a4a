/*
 * Exposes a text input field and a toggle for the inspector.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class ModInputPanel : MonoBehaviour
    {
        public TMP_InputField InputField;

        public Toggle Toggle;

    }
}
