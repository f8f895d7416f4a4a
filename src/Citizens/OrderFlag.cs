/*
 * Shows the flag visual for an order: SelectFlag hides every flag not chosen and shows the first
 * whose Orders contain the order, falling back to the first flag when none does; an empty order
 * changes nothing, and HideAll turns every visual off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class OrderFlagType
    {
        public List<string> Orders;
        public GameObject Visual;
    }
    public class OrderFlag : MonoBehaviour
    {
        public List<OrderFlagType> Flags;

        public void SelectFlag(string order)
        {
            if(order == string.Empty)
            {
                return;
            }

            var item = Flags.FirstOrDefault(n => n.Orders.Contains(order));

            foreach (var flag in Flags)
            {
                // With no match item is null, so this hides every flag, and the first one is
                // turned back on below.
                if(flag != item)
                {
                    flag.Visual.SetActive(false);
                }
            }

            if(item == null)
            {
                item = Flags.First();
            }

            if(!item.Visual.activeSelf)
            {
                item.Visual.SetActive(true);
            }
        }

        public void HideAll()
        {
            foreach (var flag in Flags)
            {
                flag.Visual.SetActive(false);
            }
        }
    }
}
