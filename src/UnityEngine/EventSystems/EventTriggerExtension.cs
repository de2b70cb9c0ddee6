/*
 * Extension methods fetch or add an EventTrigger on a GameObject and attach a callback to one of
 * its event types, reusing any existing entry for that type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Serialize extension of EventTrigger 
/// </summary>
namespace UnityEngine.EventSystems {
    public static class EventTriggerExtension
    {

        /// <summary>
        /// Returns the existing EventTrigger or adds one, so repeated calls never stack trigger
        /// components.
        /// </summary>
        public static EventTrigger GetEventTrigger(this GameObject gameObject)
        {
            EventTrigger trigger = gameObject.GetComponent<EventTrigger>();

            if (trigger == null) {
                trigger = gameObject.AddComponent<EventTrigger>();
            }

            return trigger;
        }

        public static void AddEventListener(this EventTrigger trigger, EventTriggerType eventType, UnityEngine.Events.UnityAction<BaseEventData> callback)
        {

            // A null trigger is ignored without error.
            if (trigger == null) {
                return;
            }

            if (trigger.triggers == null) {
                trigger.triggers = new List<EventTrigger.Entry>();
            }

            // Only the first entry with a matching eventID receives the callback; a new entry is
            // created only when none matches.
            EventTrigger.Entry entry = trigger.triggers.Find(e => e.eventID == eventType);

            if (entry == null) {
                entry = new EventTrigger.Entry()
                {
                    eventID = eventType,
                    callback = new EventTrigger.TriggerEvent()
                };

                trigger.triggers.Add(entry);
            }

            entry.callback.AddListener(callback);
        }
    }
}
