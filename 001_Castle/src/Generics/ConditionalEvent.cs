/*
 * Watches a list of observable events and raises its own Event once they have fired in the
 * combination that Operator asks for. resolve turns each path in EventPaths into an event,
 * subscribes testCondition to it, keeps a fired flag per path in firedEvent, and maps each live
 * event back to its path in eventToObjectMap. testCondition updates those flags and calls
 * triggerEvent, which sets fired and starts a timer that calls fireTheEvent after FireDelay_Sec.
 * Nothing is watched until resolve runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;
using Castle.Serialization;
using Castle.Utilities;


namespace Castle.Generics
{
    /// <summary>
    /// ConditionalEvent. 
    /// Fires when a configuration of observable methods are fired.
    /// </summary>
    public class ConditionalEvent : iSerializable, IDisposable
    { 
        [XmlIgnore]
        public ObservableEvent<ConditionalEvent> Event = new ObservableEvent<ConditionalEvent>();

        /// <summary>
        /// With the default of true, triggerEvent does nothing once fired is set; setting it false
        /// lets every matching condition start a new timer.
        /// </summary>
        public bool fireOnlyOnce = true;

        /// <summary>
        /// Operator for determining how the conditional event fires.
        ///     AND = all events must be hit
        ///     OR = only one event must be hit
        ///     AND_IN_ORDER - all events must be hit in the order they are applied
        /// </summary>
        public enum ConditionalOperator
        {
            AND,
            OR,
            AND_IN_ORDER
        };

        public ConditionalOperator Operator = ConditionalOperator.AND;

        /// <summary>
        /// Time before the event will call Event.Fire
        /// </summary>
        public float FireDelay_Sec = (float)0.0;

        /// <summary>
        /// Set true if this event will fire even when the event paths do not resolve correctly on start.
        /// </summary>
        public bool fireIfNoEventDefined = true;

        public ConditionalEvent() { }
        public ConditionalEvent(bool fireIfNoEventDefined) { this.fireIfNoEventDefined = fireIfNoEventDefined; }

        [Castle.Serialization.Attribute("EditorHide", "")]
        public bool fired;

        protected List<ObservableEventPathObject> eventPaths = new List<ObservableEventPathObject>();
        private Castle.Utilities.SimpleMainThreadTimer timer;

        [XmlArray("EventPaths"), XmlArrayItem("EventPath", typeof(ObservableEventPathObject))]
        public List<ObservableEventPathObject> EventPaths{get{return this.eventPaths;}set{this.eventPaths = value;}}
        
        public ObservableEventPathObject Trigger_ResetFiredEvents = new ObservableEventPathObject();

        /// <summary>
        /// Keyed by path, not by event. resolve never clears it, so flags set before a later
        /// resolve are kept.
        /// </summary>
        protected Dictionary<ObservableEventPathObject, bool> firedEvent = new Dictionary<ObservableEventPathObject, bool>();
        /// <summary>
        /// Rebuilt on every resolve; testCondition uses it to find which path a firing event
        /// belongs to.
        /// </summary>
        protected Dictionary<ObservableEventBase, ObservableEventPathObject> eventToObjectMap = new Dictionary<ObservableEventBase, ObservableEventPathObject>();
        protected bool resolved = false;

        public void Dispose() { this.Event.Clear(); }

        public void resetFiredEvents()
        {
            // The keys are copied first, so the values can be set back to false without
            // enumerating the dictionary that is being changed.
            List<ObservableEventPathObject> events = firedEvent.Keys.ToList();
            for (int a = 0; a < events.Count; a++) { firedEvent[events[a]] = false; }
        }

        public virtual void resolve(ObservableEventPathResolverDel EventPathResolver)
        {
              this.resolved = true;
              this.eventToObjectMap.Clear();
              // Firing without watched events happens only when the resolver is null or EventPaths
              // is empty; paths that exist but resolve to null are just skipped.
              if (EventPathResolver != null && EventPaths.Count > 0)
              {
                  for (int a = 0; a < EventPaths.Count; a++)
                  {
                      ObservableEventBase eve = EventPaths[a].resolve(EventPathResolver);
                      if (eve != null)
                      {
                          // Removing the handler before adding it keeps a repeated resolve from
                          // subscribing testCondition twice to the same event.
                          eve.onFire -= testCondition;
                          eve.onFire += testCondition;


                          // An existing flag is left alone, so a path that had already fired stays
                          // counted as fired after resolve runs again.
                          if (!firedEvent.ContainsKey(EventPaths[a]))
                          {
                              firedEvent[EventPaths[a]] = false;
                          }

                          this.eventToObjectMap[eve] = EventPaths[a];
                      }
                  }
              }
              else if (this.fireIfNoEventDefined == true)
              {
                  this.triggerEvent();
              }


              // Resolved on every call, independently of the main paths; when it resolves, its
              // firing sets all flags in firedEvent back to false.
              if (this.Trigger_ResetFiredEvents.resolve(EventPathResolver) != null)
              {
                  Trigger_ResetFiredEvents.ObservedEvent.onFire += onTrigger_ResetFiredEvents;
              }
        }


        private void onTrigger_ResetFiredEvents(ObservableEventBase sender)
        {
            resetFiredEvents();
        }
        

        private void testCondition(ObservableEventBase eve)
        {
            if(Operator == ConditionalOperator.OR)
            {
                // OR needs only one firing; fireOnlyOnce still limits how often triggerEvent acts.
                triggerEvent();
            }
            else if(Operator == ConditionalOperator.AND)
            {
                // Example for AND with paths P1 and P2: P1 fires, the flags become {true, false},
                // and the loop returns; when P2 fires, every flag is true, so triggerEvent runs.
                if(eventToObjectMap.ContainsKey(eve))
                {
                    firedEvent[eventToObjectMap[eve]] = true;
                }

                List<bool> keys = new List<bool>(firedEvent.Values);
                for (int a = 0; a < keys.Count; a++)
                {
                    if (keys[a] == false)
                    {
                        return;
                    }
                }
                
                triggerEvent();
            }
            else if (Operator == ConditionalOperator.AND_IN_ORDER)
            {
                if (eventToObjectMap.ContainsKey(eve) == false) return;

                // pos is the event's index in eventToObjectMap's key order, and that index is used
                // to read firedEvent's values. Example with three paths: if the second fires (pos
                // 1) while the first flag is false, it returns without marking anything; otherwise
                // it marks its own flag.
                int pos = eventToObjectMap.Keys.ToList().IndexOf(eve);
                bool[] keys = firedEvent.Values.ToArray();

                for(int a=0; a<pos; a++)
                {
                    if(keys[a] == false)
                    {
                        return;
                    }
                }

                if (eventToObjectMap.ContainsKey(eve))
                {
                    firedEvent[eventToObjectMap[eve]] = true;
                }

                // Only the event in the last position (pos 2 of 3) can trigger, and it does so
                // once every earlier flag has been seen as true.
                if (pos >= (eventToObjectMap.Count -1))
                {
                    triggerEvent();
                }
 
                
            }
        }

        private void triggerEvent()
        {
            if (fired == false || fireOnlyOnce == false)
            {
                fired = true;
                this.startTimer();
            }
        }
        //Used to start a timed event.
        protected void startTimer()
        {
            // A new timer is made on every trigger, and it calls the virtual fireTheEvent, so
            // subclasses decide what the firing does.
            timer = new SimpleMainThreadTimer(FireDelay_Sec, fireTheEvent);
            timer.start();
        }

        protected virtual void fireTheEvent()
        {
            Event.fire(this);
        }
        
        public void stopTimer()
        {
            if(timer != null)
            {
                timer.stop();
            }
        }
}
}
