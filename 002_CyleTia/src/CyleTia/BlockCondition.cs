/*
 * Holds a condition that starts blocked and, when unblocked, passes its messages to the listeners
 * of ShowNext. The base start stores the page and unblocks at once, while subclasses override
 * start to put the unblock off until a timer ends or an event fires. unblock does its work only
 * while the condition is blocked.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using Castle;
using Castle.Generics;


namespace CyleTia
{
	[XmlType("CyleTia.BlockCondition")]
	public class BlockCondition:Castle.Serialization.iSerializable, iGloballyUniqueID, PathUtilityFindable
	{
		
		protected iPage page;
		protected string name = "BlockCondition";

        /// <summary>
        /// Listeners receive this condition together with each message each time unblock fires it.
        /// </summary>
        protected Castle.Generics.ObservableEvent<BlockCondition, BlockConditionMessage> showNext = new Castle.Generics.ObservableEvent<BlockCondition, BlockConditionMessage>();

        [XmlElement("Message")]
        public List<BlockConditionMessage> Message = new List<BlockConditionMessage>();
		/// <summary>
		/// Each instance gets a fresh GUID string; generateGUID or the UID setter replaces it, for
		/// example when loaded data sets it.
		/// </summary>
		private string _UID = System.Guid.NewGuid().ToString();

		public BlockCondition()
		{

		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[Castle.Serialization.Attribute("EditorHide", "")]
		public string UID
		{
			get { return _UID; }
			set { _UID = value; }
		}

		public void generateGUID()
		{
			UID = System.Guid.NewGuid().ToString();
		}

		public virtual void start(iPage page)
		{
            this.page = page;
            unblock();
		}

		/// <summary>
		/// This starts as true so that the first unblock call fires; setting isBlocked back to true
		/// lets unblock fire again.
		/// </summary>
		private bool blocked = true;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool isBlocked
		{
			get{ return blocked;}
			set{ blocked = value;}
		}

        [XmlIgnore]
        public Castle.Generics.ObservableEvent<BlockCondition, BlockConditionMessage> ShowNext
        {
			get{ return showNext;}
			set{ showNext = value;}
		}

        [XmlIgnore]
        public iPage Page
        {
            get
            {
                return page;
            }
        }

        /// <summary>
        /// Calls after the first do nothing until the condition is blocked again. With two
        /// messages, fire runs twice in list order; with none, it runs once with a new default
        /// BlockConditionMessage, so listeners get at least one call.
        /// </summary>
        public void unblock()
        {
            if (blocked)
            {
                blocked = false;

                if (Message.Count > 0)
                {
                    for (int i = 0; i < Message.Count; i++)
                    {
                        ShowNext.fire(this, Message[i]);
                    }
                }
                else
                {
                    ShowNext.fire(this, new BlockConditionMessage());
                }
            }
        }
	}
}
