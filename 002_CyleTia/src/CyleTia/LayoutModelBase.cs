using UnityEngine;
using System.Xml.Serialization;

namespace CyleTia {
	[System.Xml.Serialization.XmlType("CyleTia.LayoutModelBase")]	
	public class LayoutModelBase:Castle.Layouts.LayoutModelBase{
		public LayoutModelBase () {}
		/// <summary>
		/// The finalizer does not call Dispose, because tearing down the UI and text sources
		/// must not happen on the garbage collector's thread. Call Dispose() instead.
		/// </summary>
		~LayoutModelBase(){
		}
		
	}
}
