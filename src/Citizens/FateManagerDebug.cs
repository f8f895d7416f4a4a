/*
 * Passes a point amount to the assigned FateManager, so the usual level checks run.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FateManagerDebug : MonoBehaviour
    {
        public FateManager FateManager;
        public void AddPoints(int points)
        {
            FateManager.AddFatePoints(points);
        }
    }
}
