/*
 * Ship that registers itself with GameplayManager_Old at Start and shows an outline on hover. It
 * sails to a point with its NavMeshAgent while animating the sail.
 */
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

namespace SoltaVex.Citizens
{
    public class Ship : MonoBehaviour
    {
        [SerializeField]
        public Vector3 dock;
        [SerializeField]
        public int turnToArrive;
        [SerializeField]
        public int currentTurn;
        [SerializeField]
        private Outline outline;
        [SerializeField]
        private GameObject sail;

        private NavMeshAgent agent;

        // Start is called before the first frame update
        void Start()
        {
            agent = GetComponent<NavMeshAgent>();
            // Any dock set in the inspector is replaced by the position at Start.
            dock = gameObject.transform.position;
            GameplayManager_Old.instance.ships.Add(this);
        }

        private void OnMouseDown()
        {
            // Clicks and hovers over UI are ignored, while OnMouseExit hides the outline
            // unconditionally.
            if (!EventSystem.current.IsPointerOverGameObject())
                outline.enabled = false;
        }

        private void OnMouseEnter()
        {
            if(!EventSystem.current.IsPointerOverGameObject())
                outline.enabled = true;
        }

        private void OnMouseExit()
        {
            outline.enabled = false;
        }

        public void SetDestination(Vector3 _position)
        {
            LeanTween.scaleY(sail, 1, 0.5f);
            agent.SetDestination(_position);
            // The sail rises to full height in 0.5 s, then ScaleSail lowers it 2.5 s later. Invoke
            // finds ScaleSail by name, so renaming it breaks this.
            Invoke("ScaleSail", 2.5f);
        }

        private void ScaleSail()
        {
            LeanTween.scaleY(sail, 0.15f, 1f);
        }
    }
}
