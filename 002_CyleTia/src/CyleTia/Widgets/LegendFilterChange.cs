/*
 * Names the two ways a legend filter can change: on or off.
 */
using Castle;
using Castle.Layouts;

namespace CyleTia.Widgets
{
	public enum LegendFilterChange
	{
		TurnOn, TurnOff
	}
}
