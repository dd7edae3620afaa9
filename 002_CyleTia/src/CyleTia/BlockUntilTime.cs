/*
 * Provides a block condition whose start stores the page and hands unblock to a timer set to
 * Timer_BlockForSec seconds, five by default.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Utilities;

namespace CyleTia
{
	[XmlType("CyleTia.BlockUntilTime")]
	public class BlockUntilTime: BlockCondition
	{
		private SimpleMainThreadTimer timer;	
		public float Timer_BlockForSec = 5f;
		
		public BlockUntilTime()
		{		
		}

        public override void start(iPage page)
        {
            this.page = page;

            timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
            timer.start();
        }
	}
}
