/*
 * Sets the canvas scaler's width/height match from the SettingsManager resolution at Awake and
 * again on every resolution-settings change, dropping that subscription in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens
{
    public class CanvasScaller : MonoBehaviour
    {
        [SerializeField]
        private CanvasScaler canvasScaler;

        private void Awake()
        {
            RefreshCanvasScaler();

            ActionsManager.instance.Game.OnResolutionSettingsChangeCallback += RefreshCanvasScaler;
        }
        
        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnResolutionSettingsChangeCallback -= RefreshCanvasScaler;
        }

        private void RefreshCanvasScaler()
        {
            // Width and Height divide as integers, so 1920x1080 gives 1 and a match of 0.5, any
            // portrait size gives 0, and a Height of 0 throws.
            int res = SettingsManager.Instance.Width / SettingsManager.Instance.Height;

            canvasScaler.matchWidthOrHeight = res * 0.5f;
        }
    }
}
