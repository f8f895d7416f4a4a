/*
 * Keeps one scene-wide registry of unit definitions and count descriptions. Awake claims the
 * static instance, GetGameUnit finds units by ID, and GetUnitsEstimation turns a number into
 * localized text.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens.Troops
{
    public class UnitManager : MonoBehaviour
    {
        public static UnitManager instance;
        public List<UnitObject> GameUnits = new List<UnitObject>();

        [Header("Units estimation")] [SerializeField]
        public List<UnitEstimation> unitsEstimation = new List<UnitEstimation>();


        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // A second manager removes its whole GameObject, so the first one stays the
                // instance.
                Destroy(gameObject);
            }
        }

        public UnitObject GetGameUnit(string _id)
        {
            foreach (UnitObject item in GameUnits.Where(item => item.ID == _id))
            {
                return item;
            }

            return null;
        }


        /// <summary>
        /// Returns the first entry, in list order, whose threshold is at least the amount, so
        /// ascending thresholds pick the smallest fit: with 10 and 50, an amount of 30 gets the 50
        /// entry. With no match the number itself is returned.
        /// </summary>
        public string GetUnitsEstimation(int _amount)
        {
            foreach (UnitEstimation estimation in unitsEstimation)
            {
                if (estimation.CheckAmount(_amount))
                {
                    return LocalizationManager.instance.GetText(estimation.description);
                }
            }

            print("Brak Opisu Ilosci Jednostek");
            return _amount.ToString();
        }
    }
}
