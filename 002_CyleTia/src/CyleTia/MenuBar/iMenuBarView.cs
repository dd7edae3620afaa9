/*
 * Declares the contract of a menu bar view. It raises quit, exit-menu, save and volume-change
 * requests as events. Its owner writes display strings and volume levels into it, and calls it to
 * switch windows or to show, set and hide a status description.
 */
using System;
using UnityEngine;
using Castle;

namespace CyleTia.MenuBar
{
	/// <summary>
	/// Handlers receive which volume setting to change and the requested level.
	/// </summary>
	public delegate void RequestVolumeChange(OptionSetting whichVolume, float newLVL);

	public enum OptionSetting
	{
		SFXVOLUME,
		MUSICVOLUME
	}

	public delegate void MenuBarViewEvent(MenuBarView sender);

	public enum Status
	{
		NONE,
		LOADING,
		ERROR,
		SAVED,
		SAVING,
		REQUEST_SAVE,
		CLOUD_SYNCING,
		REQUEST_SYNC,
		SYNCED
	}	

	public interface MenuBarView : IDisposable
	{
		event MenuBarViewEvent RequestQuit;
		event MenuBarViewEvent RequestExitMenu;
		event MenuBarViewEvent RequestSave;
		event RequestVolumeChange RequestVolumeChangeEvent;

		string userName { get; set; }
		string caseRole { get; set; }
		string lastSaveTime { get; set; }
		string statusMessage { get; set; }
		string applicationVersion { get; set; }

		float MusicVolume { get; set; }
		float SFXVolume { get; set; }

		cuiWindow TopWindow { get; }

		void gotoOptionsWindow();
		void gotoExitWindow();
		void openStatusDescription();
		void setStatusDescription(string description);
		void hideStatusDescription();
		bool StatusDescription_isShowing  { get; }
		
		string layoutPath { get; }
		
	}



}
