/*
 * Keeps a list of flags and, from Start, calls RunJobs repeatedly after a 1.1 second delay at the
 * InvokeTime interval.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SoltaVex.Citizens
{
    public class FlagMovementJobManager : MonoBehaviour
    {
        public float InvokeTime = 0.05f;
        public List<Flag> OwnedFlags = new List<Flag>();
        
        public void Start()
        {
            InvokeRepeating("RunJobs", 1.1f, InvokeTime);
        }

        public void RunJobs()
        {
           
        }
        
    }
}
