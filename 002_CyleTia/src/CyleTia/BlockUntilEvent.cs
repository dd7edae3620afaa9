/*
 * Provides a block condition that, on start, resolves ObservedEventPath against the page and
 * unblocks when that event fires, either at once or after Timer_BlockForSec seconds. start does
 * not call the base start, so the condition stays blocked until the event arrives. If the page is
 * null, the path is empty or the path resolves to null, nothing is subscribed and the condition
 * stays blocked.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle.Layouts;
using Castle.Generics;
using Castle;
using Castle.Utilities;

namespace CyleTia
{
	[XmlType("CyleTia.BlockUntilEvent")]
	public class BlockUntilEvent: BlockCondition, iObservableEventPath
	{

        
		protected Castle.Generics.ObservableEventBase observedEvent;
		protected iPage findPage;
		protected cuiWindow findWindow;
		
		private string observedEventPath = string.Empty;
		
		public float Timer_BlockForSec = 0;
		private SimpleMainThreadTimer timer;

		public BlockUntilEvent()
		{		
		}

		public override void start(iPage _page)
		{
			page = _page;

			if(page != null && this.ObservedEventPath != string.Empty)
			{
				observedEvent = PathUtility.getEvent(ObservedEventPath, page);
                findPage = page;
                // The page must be a LayoutModelReadonly; any other iPage makes this cast throw
                // InvalidCastException.
                findWindow = ((LayoutModelReadonly)page).TopWindow.Parent;
				if(observedEvent != null)
				{
					// Removing the handler first keeps a repeated start from subscribing
					// eventOccurred twice to the same event.
					observedEvent.onFire -= this.eventOccurred;
					observedEvent.onFire += this.eventOccurred;
				}
			}

		}
		
		protected void eventOccurred(ObservableEventBase e)
		{
			// A value of 2 hands unblock to a timer created with 2 seconds; a value of 0 or less
			// unblocks right away.
			if(Timer_BlockForSec > 0)
			{
				timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
				timer.start();
			}
			else
			{
				unblock();
			}
		}
		
		public string ObservedEventPath
		{
			get { return observedEventPath; }
			set { observedEventPath = value; }
		}

        [XmlIgnore]
        public ObservableEventBase ObservedEvent
        {
			get { return observedEvent; }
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
