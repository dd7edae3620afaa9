/*
 * Holds the auto-sync interval as a TimeSpan, two minutes by default; XML sees it only as whole
 * seconds.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Configuration
{
	[XmlType("CyleTia.Configuration.CloudSyncConfiguration")]
	public class CloudSyncConfiguration : ProjectConfiguration
	{		
      [XmlIgnore]
      public TimeSpan AutoSyncAfter;

		/// <summary>
		/// Two minutes reads as 120, and setting 90 gives one minute thirty; any fraction of a
		/// second is dropped by the int cast.
		/// </summary>
		public int AutoSyncAfter_Secs
      {
         get
         {
            return (int)AutoSyncAfter.TotalSeconds;
         }
         set
         {
            AutoSyncAfter = new TimeSpan(0, 0, value);
         }
      }

		public CloudSyncConfiguration() : base("CloudSyncConfiguration")
		{ 
         AutoSyncAfter = new TimeSpan (0, 2, 0);
      }
	}
}
