using UnityEngine;

namespace SoltaVex.Citizens.Juice
{
    public class IntroCloud : MonoBehaviour
    {
        public Vector3 StartPosition;


        // Start is called before the first frame update
        void Start()
        {
            // Stores the local position this cloud had when the scene started.
            StartPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);

        }

    }
}
