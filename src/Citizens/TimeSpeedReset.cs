using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TimeSpeedReset : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // Resets time scale on scene start, since it carries over between scenes and could
            // leave the game slowed or paused.
            Time.timeScale = 1.0f;
        }
    }
}
