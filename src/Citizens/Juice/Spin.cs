/*
 * Rotates the object every frame about the axis (SpinX, SpinY, SpinZ) by SpinSpeed degrees, so the
 * speed depends on the frame rate.
 */
using Databox;
using SoltaVex.Citizens.Troops;
using UnityEngine;


namespace SoltaVex.Citizens.Juice
{
    public class Spin : MonoBehaviour
    {
        public float SpinX = 0;
        public float SpinY = 0;
        public float SpinSpeed = 2;
        public float SpinZ=1;

        void Start()
        {
            DoSpin();
        }

        void Update()
        {
            transform.Rotate(new Vector3(SpinX, SpinY, SpinZ), SpinSpeed);
        }



        void DoSpin()
        {
        }
    }
}
