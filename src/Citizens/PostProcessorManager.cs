/*
 * Singleton that switches between named URP Volume presets and rotates the scene lights.
 * SelectPostPreset turns on the volume whose Identifier matches and turns every other one off.
 * GetCurrentPreset reads back the first active one. At Start, the ColorAdjustments override of the
 * first preset's profile is cached in adjustments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace SoltaVex.Citizens
{
    public class PostProcessorManager : MonoBehaviour
    {
        public static PostProcessorManager instance;

        public string DebugPreset;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // A duplicate destroys its whole GameObject, not just this component.
                Destroy(this.gameObject);
            }
        }

        public List<PostPreset> Presets = new List<PostPreset>();

        [Serializable]
        public class PostPreset
        {
            public string Identifier;
            public UnityEngine.Rendering.Volume Volume;
        }

        private void Start()
        {
            // Needs at least one preset; adjustments stays null if that profile has no
            // ColorAdjustments.
            Presets[0].Volume.profile.TryGet<ColorAdjustments>(out adjustments);
        }

        public GameObject LightParent;
        public GameObject LightObject;

        [ContextMenu("Activate Preset")]
        public void DebugActivatePreset()
        {
            SelectPostPreset(DebugPreset);
        }


        private void Update()
        {

        }

        public bool Night;
        public ColorAdjustments adjustments;
        public Color NightColor;
        public Color DayColor;
        public float LerpTime;
        public Vector3 nightRotation;
        public Vector3 dayRotation;

        public void SetNight()
        {
            Night = true;
            // Spins LightParent a full 360 degrees around Vector3.forward over one second, so it
            // ends at its starting orientation.
            LeanTween.rotateAround(LightParent, Vector3.forward, 360, 1f).setEaseInOutBack();
        }

        public void SetLightRotation(Vector3 rotation)
        {
            LightObject.transform.rotation = Quaternion.Euler(rotation);
        }

        /// <summary>
        /// An identifier with no match leaves every volume off.
        /// </summary>
        public void SelectPostPreset(string preset)
        {
            foreach (var p in Presets)
            {
                if(p.Identifier == preset)
                {
                    p.Volume.gameObject.SetActive(true);
                }
                else
                {
                    p.Volume.gameObject.SetActive(false);
                }
            }
        }

        public string GetCurrentPreset()
        {
            foreach (var p in Presets)
            {
                if (p.Volume.isActiveAndEnabled)
                {
                    return p.Identifier;
                }
            }
            // An empty result means no preset volume is active and enabled.
            return string.Empty;
        }
    }
}
