/*
 * Fills the in-game global skill buttons as skills unlock. On each level-1 unlock event, the next
 * unused UI_GlobalSkill in the prefab list receives the skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_GlobalSkillsPanel : MonoBehaviour
    {
        [SerializeField] private List<UI_GlobalSkill> prefabs = new List<UI_GlobalSkill>();

        /// <summary>
        /// Next free button index. It advances once per level-1 unlock, so the first unlock fills
        /// prefabs[0] and the second fills prefabs[1].
        /// </summary>
        private int skills;

        private void Start()
        {


            ActionsManager.instance.GlobalSkills.OnGlobalSkillUnlockedCallBack += AddNewSkill;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.GlobalSkills.OnGlobalSkillUnlockedCallBack -= AddNewSkill;
        }


        public void AddNewSkill(GlobalSkill globalSkill, int level)
        {
            // Unlocks at other levels leave the buttons unchanged.
            if (level == 1)
            {
                prefabs[skills].SetSkill(globalSkill);
                skills++;
            }
        }

        private void SetUpSkills()
        {
            if (SoltaVex.CardSystem.CardsManager.instance.ActiveDeck.GlobalSkills == null) { return; }
            if (SoltaVex.CardSystem.CardsManager.instance.ActiveDeck.GlobalSkills.Count == 0) { return; }



            for (int i = 0; i < SoltaVex.CardSystem.CardsManager.instance.ActiveDeck.GlobalSkills.Count; i++)
            {
                string _GlobalSkillName = SoltaVex.CardSystem.CardsManager.instance.ActiveDeck.GlobalSkills[i];
                if (_GlobalSkillName == string.Empty)
                    continue;

                GlobalSkill skill = SoltaVex.Citizens.Managers.GlobalSkillsManager.instance.GetGlobalSkill(_GlobalSkillName);
                if (i >= prefabs.Count) { return; }
                prefabs[i].SetSkill(skill);
            }

        }

    }
}
