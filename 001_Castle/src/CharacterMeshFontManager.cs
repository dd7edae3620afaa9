/*
 * Keeps one shared registry of callbacks per Unity font and forwards font texture rebuilds to
 * them. get creates the instance on first use, and the constructor subscribes to
 * Font.textureRebuilt once. From then on, distribute calls only the callbacks registered for the
 * rebuilt font. InvokeAll instead calls every registered callback for every font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Castle
{
	public class CharacterMeshFontManager
	{
		protected static CharacterMeshFontManager inst = null;
		Dictionary<Font, List<Font.FontTextureRebuildCallback>> publishList = new Dictionary<Font, List<Font.FontTextureRebuildCallback>>();
		protected CharacterMeshFontManager()
		{
			inst = this;
			Font.textureRebuilt += this.distribute;
		}
		protected static CharacterMeshFontManager get()
		{
			if(inst == null)
			{
				new CharacterMeshFontManager();
			}
			return inst;
		}

		public static void InvokeAll()
		{
			CharacterMeshFontManager.get().invokeAll();
		}
		public void invokeAll()
		{
			List<List<UnityEngine.Font.FontTextureRebuildCallback>> AllSubs = new List<List<UnityEngine.Font.FontTextureRebuildCallback>>();
			AllSubs = this.publishList.Values.ToList();
			for(int i = 0; i < AllSubs.Count; i++)
			{
				for(int j = 0; j < AllSubs[i].Count; j++)
				{
					AllSubs[i][j]();
				}
			}
		}

		public static void addDelegate(Font font, Font.FontTextureRebuildCallback publishTo)
		{
			if(font != null)
			{
				// Null fonts are ignored, and a callback already listed for the font is not added
				// twice.
				if(!CharacterMeshFontManager.get().publishList.ContainsKey(font))
				{
					CharacterMeshFontManager.get().publishList.Add(font, new List<Font.FontTextureRebuildCallback>());
				}
				if(!CharacterMeshFontManager.get().publishList[font].Contains(publishTo))
				{
					CharacterMeshFontManager.get().publishList[font].Add(publishTo);
				}
			}
		}

		public static void subDelegate(Font.FontTextureRebuildCallback cb)
		{
			List<List<UnityEngine.Font.FontTextureRebuildCallback>> AllSubs;
			try{
				// Removes the callback from every font's list; lists that end up empty stay in the
				// dictionary.
				AllSubs = new List<List<UnityEngine.Font.FontTextureRebuildCallback>>(CharacterMeshFontManager.get().publishList.Values);
				for(int i = 0; i < AllSubs.Count; i++)
				{
					AllSubs[i].RemoveAll( font_cb => font_cb == cb);
				}
			}
			catch (Exception)
			{}
		}

		public static void subDelegate(Font font, Font.FontTextureRebuildCallback cb)
		{
			try{
			// For an unregistered font the indexer throws, and the exception is swallowed, so the
			// call does nothing.
			CharacterMeshFontManager.get().publishList[font].Remove(cb);
			}
			catch(Exception)
			{}
		}

		protected void distribute(Font font)
		{
			if(this.publishList.ContainsKey(font))
			{
				for(int i = 0; i < this.publishList[font].Count; i++)
				{
					// Each callback is guarded separately, so one failure is logged without
					// stopping the rest; invokeAll has no such guard.
					try{
					this.publishList[font][i]();
					}catch(Exception e)
					{
						Debug.LogError("Cannot send updateFontText event: " + e.Message + " " + e.StackTrace);
					}
				}
			}
		}
	}
}
