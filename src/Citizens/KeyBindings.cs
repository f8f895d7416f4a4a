/*
 * Holds the current key for each camera, skill, unit and unit-group action in public static
 * KeyCode fields and turns keys into short display text. The settings code reaches a binding by
 * its field name as a string: SetKeyBindings, GetKeyBinding and GetKeyBindingString use reflection
 * on that name. Because the fields are static, every KeyBindings component and any other reader
 * share one set of bindings. ResetKeyBindings puts back the same defaults that the field
 * initializers set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{


    public class KeyBindings : MonoBehaviour
    {
        public static KeyCode CamMove_Up = KeyCode.W;   
        public static KeyCode CamMove_Down = KeyCode.S;
        public static KeyCode CamMove_Right = KeyCode.D;
        public static KeyCode CamMove_Left = KeyCode.A;
        public static KeyCode CamRotate_Left = KeyCode.Q;
        public static KeyCode CamRotate_Right = KeyCode.E;
        /// <summary>
        /// The number keys Alpha1 to Alpha0 are reused by the skill, unit group and global skill
        /// bindings. Each of these sets has its own _Primary modifier field, and GetkeyCodeName can
        /// show such a pair together, as in "LAlt + 1".
        /// </summary>
        public static KeyCode Skill_Primary = KeyCode.LeftAlt;
        public static KeyCode Skill_1 = KeyCode.Alpha1;
        public static KeyCode Skill_2 = KeyCode.Alpha2;
        public static KeyCode Skill_3 = KeyCode.Alpha3;
        public static KeyCode Skill_4 = KeyCode.Alpha4;
        public static KeyCode UnitStop = KeyCode.C;
        public static KeyCode UnitReturnToBarrack = KeyCode.F;
        public static KeyCode UnitMoveAndAttack = KeyCode.X;
        public static KeyCode UnitRecruit = KeyCode.R;
        public static KeyCode UnitGroup_Primary = KeyCode.LeftControl;
        public static KeyCode UnitGroup_1 = KeyCode.Alpha1;
        public static KeyCode UnitGroup_2 = KeyCode.Alpha2;
        public static KeyCode UnitGroup_3 = KeyCode.Alpha3;
        public static KeyCode UnitGroup_4 = KeyCode.Alpha4;
        public static KeyCode UnitGroup_5 = KeyCode.Alpha5;
        public static KeyCode UnitGroup_6 = KeyCode.Alpha6;
        public static KeyCode UnitGroup_7 = KeyCode.Alpha7;
        public static KeyCode UnitGroup_8 = KeyCode.Alpha8;
        public static KeyCode UnitGroup_9 = KeyCode.Alpha9;
        public static KeyCode UnitGroup_0 = KeyCode.Alpha0;
        public static KeyCode SelectAllUnits = KeyCode.G;
        public static KeyCode GlobalSkill_Primary = KeyCode.LeftShift;
        public static KeyCode GlobalSkill_1 = KeyCode.Alpha1;
        public static KeyCode GlobalSkill_2 = KeyCode.Alpha2;
        public static KeyCode GlobalSkill_3 = KeyCode.Alpha3;
        public static KeyCode GlobalSkill_4 = KeyCode.Alpha4;
        public static KeyCode GlobalSkill_5 = KeyCode.Alpha5;
        public static KeyCode GlobalSkill_6 = KeyCode.Alpha6;
        public static KeyCode GlobalSkill_7 = KeyCode.Alpha7;
        public static KeyCode GlobalSkill_8 = KeyCode.Alpha8;
        public static KeyCode GlobalSkill_9 = KeyCode.Alpha9;
        public static KeyCode GlobalSkill_0 = KeyCode.Alpha0;


        /// <summary>
        /// Short labels for number and modifier keys, with None shown as "-". Any key not listed
        /// falls back to KeyCode.ToString(), so KeyCode.W displays as "W".
        /// </summary>
        private static readonly Dictionary<KeyCode, string> keys = new Dictionary<KeyCode, string>
    {
        // Number keys
        { KeyCode.Alpha0, "0" },
        { KeyCode.Alpha1, "1" },
        { KeyCode.Alpha2, "2" },
        { KeyCode.Alpha3, "3" },
        { KeyCode.Alpha4, "4" },
        { KeyCode.Alpha5, "5" },
        { KeyCode.Alpha6, "6" },
        { KeyCode.Alpha7, "7" },
        { KeyCode.Alpha8, "8" },
        { KeyCode.Alpha9, "9" },

        // Modifier keys
        { KeyCode.LeftControl, "LCtrl" },
        { KeyCode.RightControl, "RCtrl" },
        { KeyCode.LeftAlt, "LAlt" },
        { KeyCode.RightAlt, "RAlt" },
        { KeyCode.LeftCommand, "LCmd" },
        { KeyCode.RightCommand, "RCmd" },
        { KeyCode.LeftShift, "LShift" },
        { KeyCode.RightShift, "RShift" },

        // None
        { KeyCode.None, "-" },
    };


        /// <summary>
        /// Must list the same values as the field initializers above, so that a reset matches a
        /// fresh start. It writes static fields, so the reset applies globally and not just to this
        /// component.
        /// </summary>
        public void ResetKeyBindings()
        {
            CamMove_Up = KeyCode.W;
            CamMove_Down = KeyCode.S;
            CamMove_Right = KeyCode.D;
            CamMove_Left = KeyCode.A;
            CamRotate_Left = KeyCode.Q;
            CamRotate_Right = KeyCode.E;
            Skill_Primary = KeyCode.LeftAlt;
            Skill_1 = KeyCode.Alpha1;
            Skill_2 = KeyCode.Alpha2;
            Skill_3 = KeyCode.Alpha3;
            Skill_4 = KeyCode.Alpha4;
            UnitStop = KeyCode.C;
            UnitReturnToBarrack = KeyCode.F;
            UnitMoveAndAttack = KeyCode.X;
            UnitRecruit = KeyCode.R;
            UnitGroup_Primary = KeyCode.LeftControl;
            UnitGroup_1 = KeyCode.Alpha1;
            UnitGroup_2 = KeyCode.Alpha2;
            UnitGroup_3 = KeyCode.Alpha3;
            UnitGroup_4 = KeyCode.Alpha4;
            UnitGroup_5 = KeyCode.Alpha5;
            UnitGroup_6 = KeyCode.Alpha6;
            UnitGroup_7 = KeyCode.Alpha7;
            UnitGroup_8 = KeyCode.Alpha8;
            UnitGroup_9 = KeyCode.Alpha9;
            UnitGroup_0 = KeyCode.Alpha0;
            SelectAllUnits = KeyCode.G;
            GlobalSkill_Primary = KeyCode.LeftShift;
            GlobalSkill_1 = KeyCode.Alpha1;
            GlobalSkill_2 = KeyCode.Alpha2;
            GlobalSkill_3 = KeyCode.Alpha3;
            GlobalSkill_4 = KeyCode.Alpha4;
            GlobalSkill_5 = KeyCode.Alpha5;
            GlobalSkill_6 = KeyCode.Alpha6;
            GlobalSkill_7 = KeyCode.Alpha7;
            GlobalSkill_8 = KeyCode.Alpha8;
            GlobalSkill_9 = KeyCode.Alpha9;
            GlobalSkill_0 = KeyCode.Alpha0;
        }


        public void SetKeyBindings(string variableName, KeyCode keyCode)
        {
            // Backspace clears a binding: it is stored as None, which displays as "-".
            if (keyCode == KeyCode.Backspace)
                keyCode = KeyCode.None;

            // variableName must match a public field name exactly, including case. GetField
            // returns null for any other name, and the call then throws. The instance argument is
            // ignored because the fields are static.
            GetType().GetField(variableName).SetValue(this, keyCode);
        }


        public KeyCode GetKeyBinding(string variableName)
        {
            // The boxed field value is unboxed back to KeyCode, so the named field must be a
            // KeyCode field.
            return (KeyCode)GetType().GetField(variableName).GetValue(this);
        }


        public string GetKeyBindingString(string variableName)
        {
            // Reads the field by name just as GetKeyBinding does, then applies the same label
            // lookup as GetKeyCodeDisplayName.
            KeyCode keyCode = (KeyCode)GetType().GetField(variableName).GetValue(this);
            if (keys.ContainsKey(keyCode))
                return keys[keyCode];
            return keyCode.ToString();
        }



        public static string GetKeyCodeDisplayName(KeyCode keyCode)
        {
            if (keys.ContainsKey(keyCode))
                return keys[keyCode];
            return keyCode.ToString();
        }

        /// <summary>
        /// Prefixes the modifier only when one is given. For example, primary LeftShift with Alpha3
        /// gives "LShift + 3", and the default None gives just "3".
        /// </summary>
        public static string GetkeyCodeName(KeyCode keyCode, KeyCode primary = KeyCode.None)
        {
            string primaryText = string.Empty;
            if (primary != KeyCode.None)
                primaryText = GetKeyCodeDisplayName(primary) + " + ";

            string secText = GetKeyCodeDisplayName(keyCode);
            return primaryText + secText;
        }
    }

}
