/*
 * Button that rebinds one named key setting. Edit shows an underscore and enters edit mode. Update
 * then binds the next key pressed through the settings manager and refreshes the text of this
 * button and the listed buttons. Escape or a left or right click cancels and restores the current
 * text.
 */
using SoltaVex.Citizens.Managers;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_KeyBindingsButton : MonoBehaviour
    {
        [SerializeField]
        List<UI_KeyBindingsButton> buttonsToRefresh = new List<UI_KeyBindingsButton>();
        [SerializeField] 
        string keyFieldName;
        [SerializeField] 
        TMP_Text keyText;
        /// <summary>
        /// True only between Edit and the next bind or cancel.
        /// </summary>
        bool edit = false;

        private void Update()
        {
            if(edit == false)
                return;

            //if mouse button or esc pressed stop editing
            if(Input.GetKeyDown(KeyCode.Escape) ||
                Input.GetMouseButtonDown(1) || 
                Input.GetMouseButtonDown(0))
            {
                CancelEdit();
                return;
            }

            //Retest key
            foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
            {
                if(keyCode == KeyCode.Mouse0 ||
                    keyCode == KeyCode.Mouse0 ||
                    keyCode == KeyCode.Mouse2)
                    return;

                //Key press
                if(Input.GetKeyDown(keyCode))
                {
                    // Only the first key found down this frame is bound. Escape never gets here
                    // because it cancels first.
                    SetKeyBindings(keyCode);
                    break;
                }
            }
        }

        public void SetText()
        {
            keyText.text = SettingsManager.Instance.GetKeyBindingString(keyFieldName);
        }

        private void SetKeyBindings(KeyCode keyCode)
        {
            edit = false;
            SettingsManager.Instance.SetKeyBinding(keyFieldName, keyCode);
            SetText();

            if(buttonsToRefresh.Count == 0)
                return;

            foreach (var b in buttonsToRefresh)
            {
                b.SetText();
            }
        }

        public void Edit()
        {
            // A second Edit while already editing does nothing.
            if(edit == false)
            {
                keyText.text = "_";
                edit = true;
            }
        }

        private void CancelEdit()
        {
            SetText();
            edit = false;
        }

        /// <summary>
        /// Leaving edit mode on disable stops a hidden button from capturing keys; OnEnable reloads
        /// the text from settings.
        /// </summary>
        private void OnDisable()
        {
            CancelEdit();
        }

        private void OnEnable()
        {
            SetText();
        }
    }

}
