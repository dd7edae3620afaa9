/*
 * Combines a sim view with widget, additive, template and animation controller contracts. It adds
 * a current state name, the list of state names, and start and end calls.
 */
using UnityEngine;
using System.Collections.Generic;
using CyleTia;
using CyleTia.Sim;
using Castle;
using Castle.Layouts;
using Generics = Castle.Generics;

namespace CyleTia.Widgets
{
	public interface iSimWidget :  
		CyleTia.Sim.SimView,
		WidgetWithViews,
		iAdditiveLayout,
		AnimationController,
		TemplatableLayout
	{
		string SimName { get; }
		string StateName { get; }
		List<string> StateNames { get; }
		bool ShowBehindBasePage { get; }

		void start();
		void end();
	}
}
