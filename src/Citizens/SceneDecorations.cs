/*
 * Switches scene objects on or off to match the quality setting. Each Quality entry ties a setting
 * value to a list of objects. SetQuality runs at Start and on every SettingsChanged event: it
 * deactivates every listed object across all entries, then activates those of the entry matching
 * SettingsManager.Instance.Quality. Because deactivation comes first, an object shared by several
 * entries ends active whenever the chosen entry lists it. If no entry matches, nothing changes,
 * and null objects are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens
{
    public class SceneDecorations : MonoBehaviour
    {
        public static SceneDecorations Instance;
        public List<Quality> QualityObjects;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            SettingsManager.Instance.SettingsChanged += SetQuality;
            SetQuality();
        }

        private void OnDestroy()
        {
            SettingsManager.Instance.SettingsChanged -= SetQuality;
        }

        [System.Serializable]
        public class Quality
        {
            public int Setting;
            public List<GameObject> Objects;
        }

        public void SetQuality()
        {
            Quality quality = QualityObjects.FirstOrDefault(n => n.Setting == SettingsManager.Instance.Quality);

            if (quality == null)
                return;

            //Disables all other objects. so when searching for settings objects - it wont conflict
            foreach (GameObject g in QualityObjects.SelectMany(n => n.Objects))
            {
                if (g == null)
                    continue;

                g.SetActive(false);
            }

            if (quality != null)
            {
                foreach (GameObject g in quality.Objects)
                {
                    if (g == null)
                        continue;

                    g.SetActive(true);
                }
            }
        }
    }
}
