/*
 * Keeps one UniversalAbility component per ScriptableAbility asset as child objects of this
 * manager and looks them up by the asset's Id. GetAllAbilities rebuilds the child objects and the
 * GameAbilities list from every ScriptableAbility instance, and the lookup and description methods
 * read that list. Awake publishes the scene's instance through the static Instance field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class AbilityManager : MonoBehaviour
    {
        public static AbilityManager Instance;
        public List<AbilityBase> GameAbilities = new List<AbilityBase>();
        public List<ScriptableAbility> ScriptableAbilities;
        [SerializeField] private List<ScriptableAbility> debugAbilities = new List<ScriptableAbility>();

        private void Awake()
        {
            Instance = this;
        }

        private void GetDebugAbilities()
        {
            // Keeps only abilities whose Properties carry at least one ModDatas entry.
            debugAbilities = ScriptableAbilities.Where(n=>n.Properties.ModDatas.Count>0).ToList();
        }




        public AbilityBase GetAbility(ScriptableAbility obj)
        {
            // Matches on Id rather than on the asset reference; returns null when no game ability
            // has that Id.
            return GameAbilities.FirstOrDefault(n => n.AbilityObject.Id == obj.Id);
        }

        




        #region EDITOR ONLY

        public void GetAllAbilities()
        {
            // Walks children from last to first because DestroyImmediate removes each child at
            // once, which would shift the indices of a forward loop.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }


            ScriptableAbilities = new List<ScriptableAbility>();
            ScriptableAbilities = WarlordsTools.GetAllInstances<ScriptableAbility>();
            GameAbilities.Clear();

            foreach (var item in ScriptableAbilities)
            {
                CreateAbility(item);
            }
        }




        public List<string> GetAbilityDescription(ScriptableAbility ability)
        {
            AbilityBase gameAbility = GetAbility(ability);

            // Yields an empty list, never null, when the ability is unknown or is not a
            // UniversalAbility.
            if (gameAbility != null && gameAbility is UniversalAbility ab)
            {
                return ab.GetAbilityDescription();
            }

            return new List<string>();
        }

        public void CreateAbility(ScriptableAbility ab)
        {
            // The child object is named after the ability Id, and Setup runs before the ability is
            // added to GameAbilities.
            GameObject obj = new GameObject(ab.Id);
            obj.transform.parent = transform;
            UniversalAbility ability = obj.AddComponent<UniversalAbility>();

            ability.Setup(ab);
            GameAbilities.Add(ability);
        }

        #endregion EDITOR ONLY
    }
}
