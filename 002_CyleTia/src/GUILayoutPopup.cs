using System;
using UnityEngine;

/// <summary>
/// An IMGUI drop-down list: a button showing the current entry that opens the list below it.
/// </summary>
public static class GUILayoutPopup
{
	/// <summary>
	/// Draws the button at position and, while showList is set, the entries below it. Picking an
	/// entry sets listEntry, closes the list, calls onPick and returns true.
	/// </summary>
	public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle, Action onPick)
	{
		if (GUI.Button(position, buttonContent))
		{
			showList = !showList;
		}
		if (!showList)
		{
			return false;
		}
		Rect listRect = new Rect(position.x, position.y + position.height, position.width, position.height * listContent.Length);
		GUI.Box(listRect, "");
		for (int i = 0; i < listContent.Length; i++)
		{
			Rect entryRect = new Rect(position.x, listRect.y + i * position.height, position.width, position.height);
			if (GUI.Button(entryRect, listContent[i], listStyle))
			{
				listEntry = i;
				showList = false;
				if (onPick != null)
				{
					onPick();
				}
				return true;
			}
		}
		return false;
	}
}
