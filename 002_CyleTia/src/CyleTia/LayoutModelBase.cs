using UnityEngine;
using System.Xml.Serialization;

namespace CyleTia {
	[System.Xml.Serialization.XmlType("CyleTia.LayoutModelBase")]	
	public class LayoutModelBase:Castle.Layouts.LayoutModelBase{
		public LayoutModelBase () {}
		/// <summary>
		/// The finalizer calls Dispose, so the base Dispose may run twice if it was also called
		/// directly.
		/// </summary>
		~LayoutModelBase(){
			Dispose();
		}
		
	}
}
