/*
 * Clickable button that forwards any click to its manager, ignoring the hit point and the mouse
 * button.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
	public class UnitButton : MonoBehaviour, Clickable
	{
		public UnitButtonManager UnitButtonManager;
		public UnitObject Unit;

		public void Click(Vector3 point, int mouseButton)
		{
			UnitButtonManager.Clicked(this);
		}
	}
}
