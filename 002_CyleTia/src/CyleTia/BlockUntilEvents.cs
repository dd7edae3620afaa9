/*
 * Provides a block condition that waits on several event paths, which are resolved against the
 * page at start and each subscribed to eventOccurred. In OR mode, any single fire unblocks. In AND
 * mode, the firing event's slot in fired is set to true, and the condition unblocks only once
 * every slot is true. observedEvents and fired are index-aligned with ObservedEventPaths. Both
 * modes pass through Fire, which applies the optional Timer_BlockForSec delay.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle.Layouts;
using Castle.Generics;
using Castle;
using Castle.Utilities;

namespace CyleTia
{
	[XmlType("CyleTia.BlockUntilEvents")]
	public class BlockUntilEvents: BlockCondition, iObservableEventPath
	{

        public enum EventFireType
        {
            AND = 0,
            OR = 1
        }
        public EventFireType fireType = EventFireType.AND;


        /// <summary>
        /// This stays null until set, and while it is null start resolves and subscribes nothing.
        /// </summary>
        private List<string> observedEventPaths;

        protected List<Castle.Generics.ObservableEventBase> observedEvents = new List<ObservableEventBase>();

		protected iPage findPage;
		protected cuiWindow findWindow;
		
		private string observedEventPath = string.Empty;
		
		public float Timer_BlockForSec = 0;
		private SimpleMainThreadTimer timer;

		/// <summary>
		/// One flag per observed path, in the same order. The flags survive a start whenever their
		/// count already matches the path count.
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide", "")]
        public List<bool> fired = new List<bool>();

        private bool fire = false;

		public BlockUntilEvents()
		{		
		}

		public override void start(iPage _page)
		{
			page = _page;

			if(page != null && this.ObservedEventPaths != null)
			{
                findPage = page;
                findWindow = ((LayoutModelReadonly)page).TopWindow.Parent;

                for (int i = 0; i < ObservedEventPaths.Count; i++)
                {

                    // The first start appends one resolved event per path; a later start
                    // overwrites the slots by index.
                    if(observedEvents.Count < ObservedEventPaths.Count)
                        observedEvents.Add(PathUtility.getEvent(ObservedEventPaths[i], page));
                    else
                        observedEvents[i] = PathUtility.getEvent(ObservedEventPaths[i], page);

                    // A path that resolves to null gets no handler, so in AND mode its flag stays
                    // false and the condition cannot unblock.
                    if (observedEvents[i] != null)
                    {
                        observedEvents[i].onFire += this.eventOccurred;
                    }

                }

                // With three paths and a loaded list of two flags, the list is rebuilt as three
                // false flags; a list that already holds three flags is kept as it is.
                if (fired == null || fired.Count != ObservedEventPaths.Count)
                {
                    fired.Clear();
                    for (int i = 0; i < ObservedEventPaths.Count; i++)
                    {
                        fired.Add(false);
                    }
                }
			}

		}
		
		protected void eventOccurred(ObservableEventBase e)
		{
            if (fireType == EventFireType.OR)
            {
                Fire();
            }
            else if (fireType == EventFireType.AND)
            {
                // IndexOf maps the firing event back to its slot. If the same event object sits at
                // two paths, only the first slot is ever marked.
                fired[ObservedEvents.IndexOf(e)] = true;

                fire = true;
                // With flags [true, false, true], fire ends false; after the middle event fires,
                // all three flags are true and Fire runs.
                for (int i = 0; i < fired.Count; i++)
                {
                    if (!fired[i])
                    {
                        fire = false;
                        break;
                    }
                }

                if (fire)
                {
                    Fire();
                }
            }
		}

        private void Fire()
        {
            if (Timer_BlockForSec > 0)
			{
				timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
				timer.start();
			}
			else
			{
				unblock();
			}
        }
		
        [XmlArray("ObservedEventPaths")]
        [XmlArrayItem("ObservedEventPath", Type = typeof(string))]
		public List<string> ObservedEventPaths
		{
			get { return observedEventPaths; }
			set { observedEventPaths = value; }
		}

        public string ObservedEventPath
        {
            get { return observedEventPath; }
            set { observedEventPath = value; }
        }

        [XmlIgnore]
        public List<Castle.Generics.ObservableEventBase> ObservedEvents
        {
			get { return observedEvents; }
		}

        [XmlIgnore]
        public iPage FoundPage
        {
			get { return findPage; }
		}

        [XmlIgnore]
        public cuiWindow FoundWindow
        {
			get { return findWindow; }
		}
	}
}
