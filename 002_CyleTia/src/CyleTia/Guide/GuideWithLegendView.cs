using System.Collections.Generic;

using Castle;

using CyleTia.Widgets;

namespace CyleTia.Guide
{
	/// <summary>
	/// A guide view that also shows the guide's legend: the legend's mini page in its own window
	/// over the guide, with one segment and a set of named filters switched on or off by
	/// LegendWidgets on the guide's pages.
	/// </summary>
	public class GuideWithLegendView : SimpleGuideView
	{
		private Legend _legend;
		private cuiWindow legendWindow;
		private cuiWindow fullLegendWindow;
		private LegendState legendState = new LegendState();
		private Dictionary<string, bool> filters = new Dictionary<string, bool>();

		public GuideWithLegendView(SupportedAspectRatio ratio) : base(ratio)
		{
		}

		public Legend legend
		{
			get { return _legend; }
			set
			{
				_legend = value;
				filters.Clear();
				if (_legend != null)
				{
					// Every filter the legend names starts switched on.
					for (int i = 0; i < _legend.filterNames.Count; i++)
					{
						filters[_legend.filterNames[i]] = true;
					}
				}
			}
		}

		/// <summary>
		/// The full legend, in its own window over the guide; started the first time it shows.
		/// A page change closes it (GuideController), while the mini legend stays.
		/// </summary>
		public bool ShowLegend
		{
			get { return fullLegendWindow != null && fullLegendWindow.Show; }
			set
			{
				if (value && fullLegendWindow == null && _legend != null && _legend.fullLegend != null && TopWindow != null)
				{
					fullLegendWindow = cuiWindow.makeWindow(TopWindow, "FullLegend");
					_legend.fullLegend.start(fullLegendWindow);
				}
				if (fullLegendWindow != null)
				{
					fullLegendWindow.Show = value;
				}
			}
		}

		/// <summary>The segment shown, from 0 to the legend's numSegments - 1.</summary>
		public int Segment
		{
			get { return legendState.segment; }
		}

		/// <summary>Whether a named filter is switched on (unknown names are off).</summary>
		public bool isFilterOn(string filterName)
		{
			bool on;
			return filters.TryGetValue(filterName, out on) && on;
		}

		/// <summary>
		/// Takes the segment (clamped to the legend's segments) and switches the named filters on the
		/// mini legend, which the first call starts in a window over the guide.
		/// </summary>
		public void SetLegendState(LegendState state)
		{
			if (state == null)
			{
				return;
			}
			legendState = state;
			if (_legend != null && _legend.numSegments > 0)
			{
				if (legendState.segment < 0) legendState.segment = 0;
				if (legendState.segment >= _legend.numSegments) legendState.segment = _legend.numSegments - 1;
			}
			for (int i = 0; i < state.legendFilterStates.Count; i++)
			{
				LegendFilterState f = state.legendFilterStates[i];
				filters[f.filterName] = (f.change == LegendFilterChange.TurnOn);
			}
			if (legendWindow == null && _legend != null && _legend.miniLegend != null && TopWindow != null)
			{
				legendWindow = cuiWindow.makeWindow(TopWindow, "Legend");
				_legend.miniLegend.start(legendWindow);
			}
			applyLegendState();
		}

		/// <summary>
		/// Windows of the legend page named after a filter are shown when it is on; windows named
		/// "Segment" followed by a number are shown for the current segment only.
		/// </summary>
		private void applyLegendState()
		{
			if (legendWindow == null)
			{
				return;
			}
			foreach (KeyValuePair<string, bool> f in filters)
			{
				cuiWindow w = legendWindow.getWindowByName(f.Key);
				if (w != null) w.Show = f.Value;
			}
			if (_legend != null)
			{
				for (int i = 0; i < _legend.numSegments; i++)
				{
					cuiWindow w = legendWindow.getWindowByName("Segment" + i);
					if (w != null) w.Show = (i == legendState.segment);
				}
			}
		}
	}
}
