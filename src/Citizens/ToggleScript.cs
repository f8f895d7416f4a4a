/*
 * Wraps a UI Toggle so scripts can switch it on, with or without notifying listeners, set its
 * group and replace the event it raises. OnToggleValueChanged must be wired to the toggle's change
 * callback for the stored event to fire.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ToggleScript : MonoBehaviour
    {
        [SerializeField] private Toggle toggle;
        [SerializeField] private UnityEvent unityEvent;
        private void Start()
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }
        }

        public void OnToggleValueChanged(bool isOn)
        {
            // Only the switch to on raises the event; switching off does nothing.
            if(!isOn)
                return;
            unityEvent.Invoke();
        }

        public void SetOn()
        {
            toggle.isOn = true;
        }

        public void SetOnWithoutNotify()
        {
            toggle.SetIsOnWithoutNotify(true);
        }

        public void SetGroup(ToggleGroup toggleGroup)
        {
            toggle.group = toggleGroup;
        }

        public void SetUnityEvent(UnityEvent unityEvent)
        {
            this.unityEvent = unityEvent;
        }

        public bool IsOn
        {
            get { return toggle.isOn; }
        }

    }
}
