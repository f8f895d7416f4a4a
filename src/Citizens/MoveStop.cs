/*
 * Component whose Start and Update methods have empty bodies.
 */
using UnityEngine;

namespace SoltaVex.Citizens;

public class MoveStop : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
