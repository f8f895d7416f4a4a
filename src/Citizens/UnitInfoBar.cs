/*
 * Billboard showing a unit's class icon; each frame it turns to match the orientation of the main
 * camera, cached in Awake, so it stays aligned with the screen.
 */
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UnitInfoBar : MonoBehaviour
    {
        public Image classIcon;
        public Camera Camera;

		void Awake()
		{
            Camera = Camera.main;
        }
		private void Update()
		{
			transform.LookAt(transform.position + Camera.transform.rotation * Vector3.forward,
				Camera.transform.rotation * Vector3.up);
		}

		public void SetUnit(UnitObject unit)
        {
            classIcon.sprite = unit.Avatar;
        }
    }

}
