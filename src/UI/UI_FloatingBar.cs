/*
 * Pooled floating label with an optional icon. SetBar fills it in and places it; then, when
 * LeanTween has capacity, it pops up from zero scale, shrinks back to zero and is returned to the
 * object factory with id "FloatingBar". On each physics step it drifts upward and turns to match
 * the camera.
 */
using HeathenEngineering;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_FloatingBar : HeathenBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Transform _imageTR;

        [SerializeField]
        private TMP_Text _text;

        [SerializeField]
        private Vector3 _offset;

        private Transform _cachedCameraTransform;

        /// <summary>
        /// Looks up the main camera once, and again only if the cached transform becomes null.
        /// </summary>
        private Transform CachedCameraTransform { get
            {
                if(_cachedCameraTransform == null)
                    _cachedCameraTransform = Camera.main.transform;
                return _cachedCameraTransform;
            } }

        private void FixedUpdate()
        {
            if(SelfTransform.position.y > 500f) return;
            // Rises at 3 units per second; inside FixedUpdate, deltaTime is the fixed step.
            SelfTransform.Translate(Vector3.up * (Time.deltaTime * 3f), Space.World);
            Quaternion camRot = CachedCameraTransform.rotation;
            // Looking along the camera's forward and up vectors gives the label the camera's own
            // orientation, so the text lies flat to the screen.
            SelfTransform.LookAt(SelfTransform.position + camRot * Vector3.forward, camRot * Vector3.up);
        }

        public void SetBar(Sprite icon, string text, Vector3 position, Color color, int fontSize = 40, float scale = 1f) 
        {
            _image.sprite = icon;
            // With no icon the image is hidden and only the text shows.
            _image.enabled = icon != null;
            _imageTR.localScale = new Vector3(scale,scale,scale);
            _text.text = text;
            _text.color = color;
            _text.fontSize = fontSize;
            transform.position = position + _offset;
            if(LeanTween.LimitNotReached())
            {
                SelfTransform.localScale = new Vector3(0f, 0f, 0f);
                LeanTween.scale(gameObject, new Vector3(0.02f, 0.02f, 0.02f), 1f).setEase(LeanTweenType.easeOutBack).setOnComplete(AnimScaleOut);
            }
        }

        private void AnimScaleOut()
        {
            LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), 1f).setOnComplete(ReturnObject);
        }

        private void ReturnObject()
        {
            ObjectFactory.Instance.Factories.FirstOrDefault(n => n.Id == "FloatingBar").ReturnObject(gameObject);
        }
    }

}
