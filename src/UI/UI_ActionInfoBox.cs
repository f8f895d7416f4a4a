/*
 * Shared tooltip panel that callers fill from either a click action or raw localization keys. The
 * text is localized and built up with stats, costs and a red warning, and ShowPanel then fills the
 * title, description and shortcut fields. The panel's resting position is captured in Awake, and
 * every show places the panel relative to it.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_ActionInfoBox : MonoBehaviour
    {
        public static UI_ActionInfoBox instance;

        [SerializeField]
        GameObject panel;
        [SerializeField]
        Transform trans;
        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text desc;
        [SerializeField]
        TMP_Text shortcut;
        [SerializeField]
        GameObject titleGO;
        [SerializeField]
        GameObject descGO;
        [SerializeField]
        Vector3 startPosition;

        void Awake()
        {
            // The first instance becomes the shared one. Later copies destroy themselves and
            // return before caching a position.
            if(instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            startPosition = trans.position;
        }

        public void ShowInfo(ClickActions clickAction)
        {
            if(clickAction == null)
                return;

            string desc = LocalizationManager.instance.GetText(clickAction.Description);
            // Costs come from the action's delegate each time the box is shown; a null list adds
            // nothing.
            List<ResourceAmount> costs = clickAction.GetCosts.Invoke();
            if(costs != null)
            {
                desc += GetActionCostText(costs);
            }

            ShowPanel(LocalizationManager.instance.GetText(clickAction.Name), desc);
        }

        public void ShowInfo(string _title = "", string _desc = "", string _warning = "", string _warningValue = "", string shortcut = "", List<ResourceAmount> costs = null, string stats = "")
        {
            string _descWarning = String.Empty;
            string _titleText = String.Empty;

            // The title is localized only when a key was given. An empty title is hidden later by
            // ShowPanel.
            if(_title != String.Empty)
            {
                _titleText = LocalizationManager.instance.GetText(_title);
            }


            //Description + Costs
            if(stats != "")
            {
                _descWarning += stats;
                _descWarning += Environment.NewLine;
            }

            if(_desc != String.Empty)
            {
                _descWarning += LocalizationManager.instance.GetText(_desc);
            }

            // GetActionCostText returns an empty string for null costs, so this append needs no
            // guard.
            _descWarning += GetActionCostText(costs);

            //Add warning
            if(_warning != String.Empty)
            {
                _descWarning += Environment.NewLine;
                _descWarning += Environment.NewLine; //one more cause warning is largers font (and look ugly)
                _descWarning += "<color=red>" + LocalizationManager.instance.GetText(_warning);
                if(_warningValue != String.Empty)
                {
                    _descWarning += ": " + _warningValue;
                }
                // Switches the rich-text colour back to white after the red warning text.
                _descWarning += "<color=white>";
            }

            ShowPanel(_titleText, _descWarning, shortcut);
        }

        public void ShowPanel(string _title = "", string _desc = "", string _shortcut = "", Vector3 offset = default)
        {
            // The offset is added to the position captured in Awake, not to the current one, so
            // repeated calls do not drift. The default zero offset puts the panel at its start
            // position.
            trans.position = startPosition + offset;
            panel.SetActive(true);
            title.text = _title;
            desc.text = _desc;
            // A shortcut "Q" is shown as "[Q]"; an empty one stays empty.
            shortcut.text = _shortcut == String.Empty ? String.Empty : "[" + _shortcut + "]";
            descGO.SetActive(_desc != "" );
            titleGO.SetActive(_title != String.Empty);

        }

        public void HidePanel()
        {
            panel.SetActive(false);
        }

        /// <summary>
        /// Writes each cost as its amount, then a TextMeshPro sprite tag for its resource, then a
        /// space. When addEnters is true, two line breaks come first. Costs of 5 and 3 therefore
        /// give a blank line followed by the 5 entry and the 3 entry, each ending in a space.
        /// </summary>
        public static string GetActionCostText(List<ResourceAmount> costs, bool addEnters = true)
        {
            if(costs == null)
                return "";

            string costText = "";

            if(addEnters)
            {
                costText += Environment.NewLine;
                costText += Environment.NewLine;
            }

            foreach(var cost in costs)
            {
                costText += cost.Amount + $"<sprite name={cost.Resource.SpriteName}> ";
            }

            return costText;
        }
    }
}
