using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Has no behaviour of its own. It only lets a GameObject carry this component type.
    /// </summary>
    public class ActiveAbility : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
