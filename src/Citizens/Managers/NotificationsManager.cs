/*
 * Keeps the in-game notifications in a dictionary keyed by their text. While any remain, it
 * rebuilds the attached RectTransform's layout every frame. A Notification carries the text, an
 * optional icon, a camera position and an auto-clean flag, and ClearNotification removes an entry
 * by that text.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Manages the notification system.
    /// </summary>
    public class NotificationsManager : MonoBehaviour
    {

        public static NotificationsManager instance;

        [SerializeField]
        [Header("Objects")]
        private GameObject prefabWithImage, prefabWithoutImage;
        [SerializeField]
        private Image icon;

        [SerializeField]

        [Header(" ")]

        private Dictionary<string, Notification> notifications = new Dictionary<string, Notification>();

        private RectTransform rectTransform;


        void Awake()
        {
            if (instance == null)
                instance = this;
            else Destroy(this);

        }

        void Start()
        {
            rectTransform = GetComponent<RectTransform>();

        }

        void Update()
        {
            if (notifications.Count <= 0)
                return;

            // Forces the layout to recalculate immediately each frame instead of waiting for
            // Unity's batched rebuild, so size changes show at once.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        /// <summary>
        /// The main entry call for an in game notification
        /// </summary>
        public void CreateNotification(string contents, Sprite icon = null, bool autoClean = true, Vector3 cameraCenter = new Vector3())
        {
        }
    
        public void ClearNotification(Notification notification)
        {
            // A notification whose text is not stored is ignored.
            if (notifications.ContainsKey(notification.Contents))
            {
                notifications.Remove(notification.Contents);
            }
        }

        public void ClearAllNotifications()
        {

        }

        public void ToogleObject(GameObject obj)
        {
            // Flips the object between active and inactive.
            obj.SetActive(!obj.activeSelf);
        }
    }

    /// <summary>
    /// This is the core message that is distributed throughout the available notifcation channels (popup, speechbubble etc)
    /// </summary>
    [Serializable]
    public class Notification
    {
        public string Contents;
        public Sprite Icon;
        public bool autoClean;
        public Vector3 cameraCenter;

        /// <summary>
        /// Takes cameraCenter before autoClean, the reverse of CreateNotification's parameter
        /// order; an omitted cameraCenter is the zero vector.
        /// </summary>
        public Notification(string contents, Sprite icon = null, Vector3 cameraCenter = new Vector3(), bool autoClean = true) {

            Contents = contents;
            Icon = icon;
            this.autoClean = autoClean;
            this.cameraCenter = cameraCenter;

        }
    }
}
