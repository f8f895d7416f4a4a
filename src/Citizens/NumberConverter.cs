/*
 * Below 100000 a number prints as is; below a million it becomes floored thousands plus K,
 * otherwise floored millions plus M, so 250600 gives 250K.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class NumberConverter : MonoBehaviour
    {
        public static string ConvertNumber(float number)
        {
            if (number < 100000)
            {
                return number.ToString();
            }
            if (number < 1000000)
            {
                return (Mathf.FloorToInt(number/1000)).ToString() + "K";
            }

            return (Mathf.FloorToInt(number / 1000000)).ToString() + "M";
        }
    }
}
