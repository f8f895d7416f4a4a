/*
 * Sets the human player's spawn-area unit from a clicked button and highlights that button.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
	public class UnitButtonManager : MonoBehaviour 
	{
		public Material Selected;
		public Material Unselected;

		public List<GameObject> Buttons;

		public void Clicked(UnitButton button)
		{
			NewBattlefield.Instance.Players.Find(n => n.OwnerCivilisation.IsPlayer).SpawnArea.SelectedUnit = button.Unit;

			foreach(GameObject btn in Buttons )
			{
				Renderer btnRenderer = btn.GetComponent<Renderer>();
				// Reading renderer.material yields a per-renderer instance, which is destroyed
				// here before the shared Selected or Unselected material is assigned.
				Destroy(btnRenderer.material);
				btnRenderer.material = Unselected;
			}

			Renderer buttonRenderer = button.GetComponent<Renderer>();
			Destroy(buttonRenderer.material);
			buttonRenderer.material = Selected;
		}
	}
}
