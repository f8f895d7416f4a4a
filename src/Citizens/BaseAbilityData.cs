/*
 * Holds the targeting mode that serializable ability data classes inherit.
 */
using SoltaVex.Citizens.Enums;
using System;

namespace SoltaVex.Citizens
{
	[Serializable]
	public class BaseAbilityData
	{
		public Target TargetCast;
	}
}
