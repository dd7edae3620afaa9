using UnityEngine;

namespace Castle
{
	/// <summary>
	/// An anchored window that shows a GameObject: the anchor parents, aligns and scales the
	/// object to the window.
	/// </summary>
	public interface cuiAnchoredGameObjectWindow : cuiAnchoredWindow
	{
		Defines.AlignmentHorizontal AlignHorz
		{
			get;
		}

		Defines.AlignmentVertical AlignVert
		{
			get;
		}

		GameObject UnityGameObject
		{
			get;
		}

		bool EnablePrefabTransform
		{
			get;
			set;
		}

		bool CompressZAxis
		{
			get;
		}
	}
}
