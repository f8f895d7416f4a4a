/*
 * Tracks fate points earned from kills and turns them into card unlocks. SetFateLevels builds the
 * list of point thresholds from wave data. Each kill of a non-player unit adds points through
 * AddFatePoints. CheckNewLevel spends the threshold for the current level and grants a card to
 * unlock. Gold rerolls get more expensive in a straight line with each reroll made.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FateManager: MonoBehaviour
    {
        public static FateManager instance;

        public int fateCardInDraw=5;
        [SerializeField] 
        private int basicFateRerollCost;
        [Tooltip("W Procentach (np 0.1 to 10%")]
        public float NextFateRerollCostMultiplier= 0.1f;
        private int fateRerolls;
        public int CardsToUnlock { get; private set; }

        /// <summary>
        /// The threshold for the current level, read straight from the list built in SetFateLevels.
        /// </summary>
        public int FatePointsToNextLevel { get => fateLevels[currentLevel]; }
        public int FatePoints { get => fatePoints; }

        private int fatePoints;
        public int currentLevel=0;
        private List<int> fateLevels = new List<int>();


        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }


        void Start()
        {
            SetFateLevels();
            ActionsManager.instance.Combat.onSubUnitDieCallback += OnUnitkill;
        }


        private void OnDestroy()
        {
            ActionsManager.instance.Combat.onSubUnitDieCallback -= OnUnitkill;
        }

        /// <summary>
        /// Uses the override list when one is set, otherwise one threshold per wave. Endless mode
        /// replaces that list with one random base endless wave per choice, followed by 1000 random
        /// endless waves. A final Int32.MaxValue entry is always added at the end.
        /// </summary>
        public void SetFateLevels()
        {
            fateLevels.Clear();
            if (EnemyWaveManager.Instance.OverrideFateLevels)
            {
                foreach (int fl in EnemyWaveManager.Instance.FateLevelsOverride)
                {
                    fateLevels.Add(fl);
                }
            }
            else
            {
                foreach (WaveHolder t in EnemyWaveManager.Instance.Waves)
                {

                    fateLevels.Add(t.Wave.Points);
                }

                if (NightmareModeManager.instance != null && NightmareModeManager.instance.Mode != null &&
                    NightmareModeManager.instance.Mode.IsEndless)
                {
                    fateLevels.Clear();
                    
                    foreach (EnemyWaveManager.WaveHolderChoice choice in EnemyWaveManager.Instance.BaseEndlessWaves)
                    {
                        WaveHolder wave = choice.Holders.GetRandomElement();
                        fateLevels.Add(wave.Wave.Points);
                    }
                    for (int i = 0; i < 1000; i++)
                    {
                        fateLevels.Add((EnemyWaveManager.Instance.EndlessWaves.GetRandomElement()).Wave.Points);

                    }
                }
            }
        
           
            fateLevels.Add(Int32.MaxValue);//Zawsze ostatni level ma mieć 2 mld lossowe punkty, żeby się nie crashować
        }


        /// <summary>
        /// Above 2147433647, the total is lowered by 100000 and the method returns without a level
        /// check or a change event.
        /// </summary>
        public void AddFatePoints(int _amount)
        {
            fatePoints += _amount;
            if (fatePoints > 2147433647)
            {
                fatePoints -= 100000;
                return;
            }
            else
            {
                CheckNewLevel();
            }
            
            ActionsManager.instance.Resources.CallFatePointsChange();
        }

        public void AddCardToUnlick(int _amount)
        {
            CardsToUnlock += _amount;
        }

        /// <summary>
        /// Moves up at most one level per call, and leftover points carry over. For example, a
        /// threshold of 50 with 70 points leaves 20 points at the next level.
        /// </summary>
        private void CheckNewLevel()
        {
            if (currentLevel > fateLevels.Count-1)
            {
                return;
            }
            if (fatePoints < fateLevels[currentLevel])
            {
                return;
            }
            
            //nowy rezlut
            fatePoints -= fateLevels[currentLevel];
            currentLevel++;
            CardsToUnlock++;
            GameLog.instance.AddLog("FateCardsGained", GameLog.LogColor.green, null);
            ActionsManager.instance.Resources.CallFatePointsChange();
            ActionsManager.instance.Resources.CallFateLevelChange();
        }

        /// <summary>
        /// Grants a card to unlock without spending any points.
        /// </summary>
        public void CreateNewFateRoll()
        {
            CardsToUnlock++;
            ActionsManager.instance.Resources.CallFatePointsChange();
            ActionsManager.instance.Resources.CallFateLevelChange();
        }

        void OnUnitkill(Battlefield.Units.SubUnit subUnit, Flag killer)
        {
            // Only kills of non-player units that can give points count. For example,
            // PointsPerUnit 3 in a wave with multiplier 2 adds 6.
            if (subUnit == null || subUnit.ParentFlag.OwnerPlayer.OwnerCivilisation.IsPlayer || !subUnit.CanGivePoints)
            {
                return;
            }
            
            int mult = 1;
            if (EnemyWaveManager.Instance.ActiveWave != null)
            {
                mult = EnemyWaveManager.Instance.ActiveWave.PointMultiplier;
            }

            AddFatePoints(subUnit.ParentFlag.UnitStats.PointsPerUnit * mult);
        }
        /// <summary>
        /// Grows in a straight line with the number of rerolls. For example, a base of 100, a
        /// multiplier of 0.1 and 3 rerolls costs 100 + 30 = 130.
        /// </summary>
        public int GetFateRerollCost()
        {
            return (int)(basicFateRerollCost + basicFateRerollCost * NextFateRerollCostMultiplier * fateRerolls);
        }

        public bool CanFateReroll()
        {
            return ResourcesManager.instance.HasGold(GetFateRerollCost());
        }
        
        /// <summary>
        /// Takes the gold without checking whether it can be afforded. The cost is read before
        /// fateRerolls goes up, so this reroll pays the current price.
        /// </summary>
        public void FateReroll()
        {
            ResourcesManager.instance.TakeGold(GetFateRerollCost());
            ActionsManager.instance.Ui.CallOnUIRefreshDemand(); 
            StatsManager.instance.SetStat("GoldSpent", StatsManager.instance.GetStat("GoldSpent") - GetFateRerollCost());
            fateRerolls++;
        }
    }
}
