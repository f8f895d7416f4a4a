/*
 * Runs targeted global skills: a skill is selected, a preview object follows the pointer, and
 * casting spawns the skill's effect, pays its cost and raises a used event. The number of times
 * each skill name has been unlocked doubles as its level; these counts live in
 * UnlockedGlobalSkills and are cleared at every level start. SelectSkill must run before
 * SetPostion or UseSkill, since both read currentSkill. Cursor and RaycastManager state are
 * switched together on select, use and cancel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens.Managers
{
    public class GlobalSkillsManager : MonoBehaviour
    {
        public static GlobalSkillsManager instance = null;

        [SerializeField]
        private List<GlobalSkill> GameGlobalSkills;

        /// <summary>
        /// Maps a skill Name to how many times UnlockSkill was called for it; a name with no entry
        /// counts as level 0.
        /// </summary>
        public Dictionary<string, int> UnlockedGlobalSkills = new Dictionary<string, int>();

        private GlobalSkill currentSkill = null;
        private Transform instantiatedSkillObject = null;

        /// <summary>
        /// The preview is parked here when idle; the value is taken from the ObjectFactory position
        /// at each level start.
        /// </summary>
        private Vector3 HiddenPosition = new Vector3();

        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }

        private void Start()
        {
            // The subscription is made in Start rather than Awake, so ActionsManager.instance must
            // exist by then.
            ActionsManager.instance.Game.OnLevelStartedCallback += SetUp;
        }

        void SetUp()
        {
            UnlockedGlobalSkills.Clear();
            HiddenPosition = ObjectFactory.Instance.transform.position;
        }

        public void SelectSkill(GlobalSkill skill)
        {
            if (currentSkill != null)
            {
                CancelSkill();
            }
            currentSkill = skill;

            CursorManager.instance.SetAbilityCursor();
            RaycastManager.Instance.State = RaycastManager.States.GlobalSkill;
        }

        public void UseSkill(Vector3 position)
        {
            int mask = LayerMask.GetMask("GroundTerrain");
            RaycastHit hit;
            // Casts straight down, up to 100000 units, onto the GroundTerrain layer; if nothing is
            // hit, the position passed in is used unchanged.
            Physics.Raycast(position, Vector3.down, out hit, 100000f, mask);
            if (hit.transform != null)
            {
                position = hit.point;
            }


            CursorManager.instance.SetNormalCursor();
            RaycastManager.Instance.State = RaycastManager.States.Normal;

            int level = 0;
            if (currentSkill.OnCastGameObject)
            {

                CastBehaviour CB = Instantiate(currentSkill.OnCastGameObject, position, Quaternion.identity).GetComponent<CastBehaviour>();
                // The prefab is spawned either way, but the cost is paid and the effect
                // initialised only when it carries a CastBehaviour. Initialise receives the unlock
                // count, which is 0 for a skill never unlocked.
                if (CB)
                {
                    foreach(var resource in currentSkill.Cost)
                    {
                        ResourcesManager.instance.TakeResource(resource.Resource, resource.Amount);
                    }

                    CB.Duration = currentSkill.Duration;
                    level = GetGlobalSkillLevel(currentSkill.Name);
                    CB.Initialise(level);
                }
            }

            if(instantiatedSkillObject != null)
            {
                Destroy(instantiatedSkillObject.gameObject);
            }

            // The used event fires even when the skill has no cast prefab, and currentSkill stays
            // assigned after the cast.
            ActionsManager.instance.Combat.CallOnGloablSkillUsed(currentSkill);
        }

        public void CancelSkill()
        {
            CursorManager.instance.SetNormalCursor();
            RaycastManager.Instance.State = RaycastManager.States.Normal;

            ActionsManager.instance.GlobalSkills.CallGlobalSkillCancelled();

            if (instantiatedSkillObject != null)
            {
                Destroy(instantiatedSkillObject.gameObject);
            }
        }

        public void SetPostion(Vector3 position)
        {
            // The preview is created on the first call after selection. Once it has been
            // destroyed, Unity's null check on this field passes, so a new preview is made.
            if(instantiatedSkillObject == null)
            {
                instantiatedSkillObject = Instantiate(currentSkill.OnClickGameObject).transform;
                int level = GetGlobalSkillLevel(currentSkill.Name);
                // Level 0 is treated as 1, so an unowned skill previews at its first-level scale;
                // level 2 reads Levels[1]. Any exception, such as a Levels list shorter than the
                // level, is swallowed and the prefab's own scale is kept.
                if(level == 0)
                {
                    level = 1;
                }

                try
                {
                    GlobalSkill.GlobalSkillLevel skillLevel = currentSkill.Levels[level - 1];
                    instantiatedSkillObject.transform.localScale = new Vector3(skillLevel.Scale, skillLevel.Scale, skillLevel.Scale);

                }
                catch (System.Exception)
                {

                }

            }
            instantiatedSkillObject.position = position;

            // Each call pushes the hide back by 0.1 s, so the preview stays visible only while
            // positions keep arriving; after a 0.1 s gap it jumps to HiddenPosition.
            CancelInvoke("HideSkillObject");
            Invoke("HideSkillObject", 0.1f);
        }

        void HideSkillObject()
        {
            if(instantiatedSkillObject != null)
            {
                instantiatedSkillObject.position = HiddenPosition;
            }

        }

        public void UnlockSkill(GlobalSkill upgrade)
        {
            // The first unlock stores 1 and each later one adds 1. Unlocking one skill three times
            // gives level 3, and that is the value sent with the unlocked event.
            if (UnlockedGlobalSkills.ContainsKey(upgrade.Name))
            {
                UnlockedGlobalSkills[upgrade.Name] += 1;
            }
            else
            {
                UnlockedGlobalSkills.Add(upgrade.Name, 1);
            }

            int value;
            UnlockedGlobalSkills.TryGetValue(upgrade.Name, out value);
            ActionsManager.instance.GlobalSkills.CallGlobalSkillUnlocked(upgrade, value);
        }

        public int GetGlobalSkillLevel(string ID)
        {
            if (!UnlockedGlobalSkills.ContainsKey(ID))
            {
                return 0;
            }

            return UnlockedGlobalSkills[ID];

        }

        public int GetGlobalSkillLevel(GlobalSkill skill)
        {
            return GetGlobalSkillLevel(skill.Name);
        }

        //Debug
        void Debug_PrintGlobalSkills()
        {
            foreach (KeyValuePair<string, int> skill in UnlockedGlobalSkills)
            {
                print(skill.Key + " " + skill.Value);
            }
        }

        public GlobalSkill GetGlobalSkill(string ID)
        {
            // Returns the first configured skill whose Name matches exactly, or null when none
            // does.
            return GameGlobalSkills.FirstOrDefault(skill => skill.Name == ID);
        }

        void ResetAll()
        {
            UnlockedGlobalSkills = new Dictionary<string, int>();
        }
    }
}
