/*
 * Creates a new fate roll every third minute, at second 1 of each minute divisible by three,
 * driven by the shared second-tick event.
 */
using UnityEngine;
using SoltaVex.Citizens;

namespace SoltaVex.Citizens
{
    public class MapEightScript : MonoBehaviour
    {
        void Start()
        {
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTick;
        }

        private void OnSecondTick(int currentSecond)
        {
            if (currentSecond == 1 && Clock.Instance.CurrentMinute % 3 == 0)
            {
                FateManager.instance.CreateNewFateRoll();
            }
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTick;
        }
    }
}
