/*
 * Serializable record pairing a weather profile with minute and second fields.
 */
using System;
using UnityEngine;

namespace SoltaVex.Citizens
{
	[Serializable]
	public class CustomWeather
	{
		public GameWeatherProfile Profile;
		public int Minute;
		public int Second;
	}
}
