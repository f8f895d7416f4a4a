/*
 * A post-processing FX profile asset, created from the asset menu, that holds a layer and a
 * priority (default 100); its play and stop overrides return at once, and initialization returns
 * true.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using System;

namespace BelroTor.Cozy.Data {
	[CreateAssetMenu(menuName = "BelroTor/Cozy/FX/Post Processing FX", order = 361)]
	[Serializable]
	public class VisualFX : FXProfile {
		public int layer;
		public float priority = 100f;
		public override void PlayEffect() {
			return;
		}

		public override void PlayEffect(float i) {
			return;
		}

		public override void StopEffect() {
			return;
		}

		public override bool InitializeEffect(VFXModule VFX) {
			if (VFX == null)
				VFX = CozyWeather.instance.VFX;
			return true;
		}
	}
}
