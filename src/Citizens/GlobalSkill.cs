/*
 * Asset holding a global skill's data for each level. Every property looks up the skill's current
 * level by Name in GlobalSkillsManager. The current-level properties read Levels[level - 1]. The
 * NextLevel properties read Levels[level], the entry after it. HasResources checks the current
 * level's Cost against ResourcesManager.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "GlobalSkill_", menuName = "SoltaVex/New Global Skill", order = 9)]
    public class GlobalSkill : ScriptableObject
    {
        public string Name;
        public List<GlobalSkillLevel> Levels;
        public GameObject OnClickGameObject;
        public GameObject OnCastGameObject;

        public string Description
        {
            get
            {
                // Example: at level 1 this reads Levels[0]. At level 0, when not yet learned, the
                // index is -1, so Description falls back to Levels[0]. Icon, Cooldown and Duration
                // return null or 0 instead, and Cost returns a new empty list.
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) - 1; // Количество улучшений = уровень - 1

                if (level < 0 || level >= Levels.Count)
                {
                    return Levels[0].Description;
                }

                return Levels[level].Description;
            }
        }

        public Sprite Icon
        {
            get
            {
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) - 1;

                if (level < 0 || level >= Levels.Count)
                {
                    return null;
                }

                return Levels[level].Icon;
            }
        }

        public float Cooldown
        {
            get
            {
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) - 1;

                if (level < 0 || level >= Levels.Count)
                {
                    return 0;
                }

                return Levels[level].Cooldown;
            }
        }

        public List<ResourceAmount> Cost
        {
            get
            {
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) - 1;

                if (level < 0 || level >= Levels.Count)
                {
                    return new List<ResourceAmount>();
                }

                return Levels[level].Cost;
            }
        }

        public float Duration
        {
            get
            {
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) - 1;

                if (level < 0 || level >= Levels.Count)
                {
                    return 0;
                }

                return Levels[level].Duration;
            }
        }

        /// <summary>
        /// One entry is the base level, so three levels give 2 upgrades; an empty list gives 0
        /// rather than -1.
        /// </summary>
        public int UpgradesAmount => Mathf.Max(0, Levels.Count - 1);
        /// <summary>
        /// False once the current level equals the number of entries: with three levels, level 3
        /// has no next level.
        /// </summary>
        public bool HasNextLevel => GlobalSkillsManager.instance.GetGlobalSkillLevel(Name) < Levels.Count;

        public string NextLevelDescription
        {
            get
            {
                // Reads the index after the current-level properties (level), so at level 2
                // this returns Levels[2], the entry after the one Description uses.
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name);

                if (level < 0 || level >= Levels.Count)
                {
                    return string.Empty;
                }

                return Levels[level].Description;
            }
        }

        public Sprite NextLevelIcon
        {
            get
            {
                // Out of range, for example when the skill is already at its last level, this
                // returns null.
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name);

                if (level < 0 || level >= Levels.Count)
                {
                    return null;
                }

                return Levels[level].Icon;
            }
        }

        public float NextLevelCooldown
        {
            get
            {
                int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(Name);

                if (level < 0 || level >= Levels.Count)
                {
                    return 0;
                }

                return Levels[level].Cooldown;
            }
        }

        public bool HasResources()
        {
            // Stops at the first cost the player can't cover; an empty Cost, as at level 0, makes
            // this true.
            foreach (ResourceAmount cost in Cost)
            {
                if (ResourcesManager.instance.HasResources(cost.Resource, cost.Amount, true))
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        [Serializable]
        public class GlobalSkillLevel
        {
            public string Description;
            public Sprite Icon;
            public float Cooldown;
            public List<ResourceAmount> Cost = new List<ResourceAmount>();
            public float Duration;
            public float Scale;
        }
    }
}
