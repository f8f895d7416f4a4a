/*
 * Base for chaos effects; Execute does nothing unless a subclass overrides it.
 */
using System;

namespace SoltaVex.Citizens;

[Serializable]
public class ChaosEvent
{
	public virtual void Execute(ChaosOption option)
	{
	}
}
