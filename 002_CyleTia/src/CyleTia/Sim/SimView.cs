/*
 * Defines a sim view that holds a Sim, a name and a settable UID, and exposes its top window.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Castle;
using Castle.Layouts;
using CyleTia.Sim;

namespace CyleTia.Sim
{
	public delegate void SimViewDelegate(object view, EventArgs args);

    public interface SimView : IDisposable
    {
		string SimName { get; } 
		Sim Sim {get; set; }

        string UID { get; set; }
		
		/// <summary>
		/// XmlSerializer skips this property.
		/// </summary>
		[XmlIgnore]
		cuiWindow TopWindow { get; }

    }
}
