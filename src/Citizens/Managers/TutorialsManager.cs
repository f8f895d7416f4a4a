/*
 * Keeps a single instance holding two string lists of tutorials, known and displayed; any later
 * copy destroys its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    public class TutorialsManager : MonoBehaviour
    {
        public static TutorialsManager instance;

        [Header("For Save")]
        public List<string> knownTuts = new();

        public List<string> displayedTuts = new();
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
    }
}
