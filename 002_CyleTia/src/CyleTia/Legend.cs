/*
 * Serializable legend model holding three optional pages, a segment count and a list of filter
 * names, each mapped to the XML element named in its attribute.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleTia {
	[System.Xml.Serialization.XmlType("CyleTia.Legend")]	
	public class Legend : ContainerModel{
		[XmlElement("miniLegend",typeof(Page))]
			public Page miniLegend			;	
		[XmlElement("fullLegend",typeof(Page))]
			public Page fullLegend			;	
		[XmlElement("pullOutLegend",typeof(Page))]
			public Page pullOutLegend		;	
		[XmlElement("numSegments")]
			public int numSegments			;	
		[XmlArray("filterNames")]
		[XmlArrayItem("filterName")]
		public List<string> filterNames = new List<string>();
		
		public Legend () {}
	}
}
