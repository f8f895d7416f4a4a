/*
 * Deactivates and destroys its own game object on Awake if LevelManager exists and reports a level
 * already loaded.
 */
using SoltaVex.Citizens.Managers;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DontLoadScript : MonoBehaviour
    {
        void Awake()
        {
            if (LevelManager.instance && LevelManager.instance.isLoaded)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
}
