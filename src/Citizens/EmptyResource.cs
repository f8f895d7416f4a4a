/*
 * Sets the chosen resource's amount to zero through ResourcesManager when executed.
 */
using System;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens;

[Serializable]
public class EmptyResource : ChaosEvent
{
	public Resource Resource;

	public override void Execute(ChaosOption option)
	{
		ResourcesManager.instance.SetResource(Resource.Name, 0);
	}
}
