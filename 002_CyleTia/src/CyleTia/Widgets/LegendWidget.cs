/*
 * Holds a legend's saved state as a segment number and a list of named filter changes, all
 * XML-serializable. LegendWidget carries one state and, on start, passes it to the guide view.
 */
using System.Collections.Generic;
using UnityEngine;
using CyleTia.Widgets;
using CyleTia.Guide;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.LegendFilterState")]
	public class LegendFilterState
	{
		[XmlElement("filterName")]
		public string filterName = string.Empty;
		[XmlElement("change")]
		public LegendFilterChange change;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor.
		/// </summary>
		public LegendFilterState ()
		{ }

		public LegendFilterState (string filterName, LegendFilterChange change)
		{
			this.filterName = filterName;
			this.change = change;
		}
	}

	[XmlType("CyleTia.Widgets.LegendState")]
	public class LegendState
	{
		[XmlElement("segment")]
		public int segment = 0;
		
		[XmlArray("legendFilterStates")]
		[XmlArrayItem("legendFilterState")]
		public List<LegendFilterState> legendFilterStates = new List<LegendFilterState>();


		public LegendState ()
		{ }
	}

	[XmlType("CyleTia.Widgets.LegendWidget")]
	public class LegendWidget : Widget
	{
		[XmlElement("legendState")]
		public LegendState legendState = new LegendState();

		public LegendWidget ()
		{ }

		public override void start ()
		{
			base.start ();

			// The exact type comparison skips subclasses of GuideWithLegendView; for any other
			// view the state is not applied.
			if (GuideController.guideView.GetType() == typeof(GuideWithLegendView)) {
				GuideWithLegendView guideView = GuideController.guideView as GuideWithLegendView;
				guideView.SetLegendState (legendState);
			}
		}
	}
}
