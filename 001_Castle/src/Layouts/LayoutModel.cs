/*
 * Describes a layout: a layout path and two text-source paths, its top window and two text
 * managers, with calls to load or unload the text sources and destroy the top window.
 */
using System;
using UnityEngine;
using System.Xml.XPath;

namespace Castle.Layouts
{
	public interface LayoutModel : LayoutModelReadonly, IDisposable, iGloballyUniqueID
	{
		/// <summary>
		/// The 'new' keyword hides the read-only getters so that setters exist here.
		/// </summary>
		new string LayoutPath { get; set; }
		new string MainTextPath { get; set; }
		new string EtcTextPath { get; set; }
	}

	public delegate void LayoutModelEvent( LayoutModel sender, LayoutModelEventArgs args );
	public interface LayoutModelReadonly : IDisposable, iGloballyUniqueID
	{
		string LayoutPath { get; }
		string MainTextPath { get; }
		string EtcTextPath { get; }
		cuiWindow TopWindow { get; }
		dtSourceManager MainTextManager { get; }
		dtSourceManager EtcTextManager { get; }

		bool IsLoaded { get; }

		void loadTextSource();
		void unloadTextSource();
		void destroyTopWindow();
	}
}
