// Stand-in for UnityEngine.EventSystems (Unity UI event system): EventTrigger, the component whose entries call listeners on pointer enter and exit.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>The events an EventTrigger entry can listen to.</summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1
    }

    /// <summary>Calls the callback of each entry whose event type reaches the object.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>The listeners of one entry.</summary>
        [Serializable]
        public class TriggerEvent : UnityEvent<PointerEventData>
        {
        }

        /// <summary>An event type and its listeners.</summary>
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerEnter;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get => m_Delegates;
            set => m_Delegates = value;
        }

        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        private void Execute(EventTriggerType id, PointerEventData eventData)
        {
            foreach (Entry entry in m_Delegates)
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
