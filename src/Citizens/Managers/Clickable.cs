/*
 * Contract for handling a click at a Vector3 point with an int mouse button.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
	public interface Clickable
	{
		void Click(Vector3 point, int mouseButton);
	}
}
