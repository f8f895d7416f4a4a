/*
 * Shows the player's share of sub-units on a slider. Each frame that a battlefield exists, it sums
 * SubUnits over the flags of the first human player and of the first AI player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace SoltaVex.Citizens
{
    public class UnitsPowerBar : MonoBehaviour
    {
        [SerializeField]
        public Slider bar;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (NewBattlefield.Instance)
            {
                int playerNumber = 0;
                foreach (var flag in NewBattlefield.Instance.Players.FirstOrDefault(n => n.OwnerCivilisation.IsPlayer).OwnedFlags)
                {
                    playerNumber += flag.SubUnits.Count;
                }
                int bot = 0;
                foreach (var flag in NewBattlefield.Instance.Players.FirstOrDefault(n => n.OwnerCivilisation.IsAi).OwnedFlags)
                {
                    bot += flag.SubUnits.Count;
                }

                // Max is the total and value is the player's count: 30 against 10 fills three
                // quarters of the bar.
                bar.maxValue = playerNumber + bot;
                bar.value = playerNumber;
            }
        }
    }


}
