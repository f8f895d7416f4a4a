/*
 * Opens and closes a gate, either by tweening a visual's height or by rotating parts, and toggles
 * a blocking barrier to match. The gate closes on Start, and CurrentState reports as a UiCondition
 * whether the gate is in a requested state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
    public class GateLogic : MonoBehaviour
    {
        /// <summary>
        /// One rotating part, with its local Euler angles for the closed and open states.
        /// </summary>
        [Serializable]
        public class GateRotation
        {
            public GameObject RotationObject;

            public Vector3 ClosedRotation;

            public Vector3 OpenRotation;
        }
        
        public bool MovementBased;
        
        public bool RotationBased;
        
        public List<Transform> OpenPositions;
        
        public List<Transform> ClosedPositions;

        public List<Transform> Visuals;

        public GateState State;

        public List<GateRotation> Rotations;

        public GameObject Barrier;

        /// <summary>
        /// Return the first position or visual active in the hierarchy, or null if none is.
        /// Movement-based gates need an active entry in each list.
        /// </summary>
        public Transform ClosedPosition => ClosedPositions.FirstOrDefault(n=> n.gameObject.activeInHierarchy);
        public Transform OpenPosition => OpenPositions.FirstOrDefault(n => n.gameObject.activeInHierarchy);

        public Transform Visual => Visuals.FirstOrDefault(n => n.gameObject.activeInHierarchy);

        private void Start()
        {
            CloseGate();
        }

        [ContextMenu("Open Gate")]
        public void OpenGate()
        {

            // MovementBased is checked first, so with both flags set, only the height tween runs.
            // With neither set, only the barrier and State change.
            if (MovementBased)
            {
                LeanTween.moveY(Visual.gameObject, OpenPosition.position.y, 1f);
            }else if (RotationBased)
            {

                foreach (var rot in Rotations)
                {
                    LeanTween.rotateLocal(rot.RotationObject, rot.OpenRotation, 1f);
                }
            }
            
            Barrier.SetActive(false);
            // State and the barrier change at once, before the 1 second tween has finished.
            State = GateState.Open;
        }
        
        [ContextMenu("Close Gate")]
        public void CloseGate()
        {
            if (MovementBased)
            {
                LeanTween.moveY(Visual.gameObject, ClosedPosition.position.y, 1f);
            }else if (RotationBased)
            {

                foreach (var rot in Rotations)
                {
                    LeanTween.rotateLocal(rot.RotationObject, rot.ClosedRotation, 1f);
                }
            }
            
            Barrier.SetActive(true);
            State = GateState.Closed;
        }

        /// <summary>
        /// Result is true when the gate is in the asked state: CurrentState(true) while Closed
        /// gives false, and CurrentState(false) while Closed gives true.
        /// </summary>
        public UiCondition CurrentState(bool open)
        {
            if (open && State == GateState.Open)
            {
                return new UiCondition(){Result=true}; 
            }
            
            if (!open && State == GateState.Closed)
            {
                return new UiCondition(){Result=true}; 
            }
            
            return new UiCondition(){Result=false}; 
            
        }
        
    }
}
