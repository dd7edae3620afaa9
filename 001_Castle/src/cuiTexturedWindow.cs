using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// A graphic control that shows a texture named by its resource path. The back end (for now
	/// cuiTexturedWindow_Unity) loads the texture; this class keeps the path, the fit, the flips
	/// and the alpha settings, and sends the texture events.
	/// </summary>
	public class cuiTexturedWindow : cuiGraphicControl
	{
		public enum FitStyle
		{
			NONE,
			CONSTRAIN_BY_HEIGHT,
			CONSTRAIN_BY_WIDTH
		}

		protected FitStyle fit = FitStyle.NONE;
		protected bool flipHor = false;
		protected bool flipVert = false;
		protected bool enableAlpha = false;
		protected float alphaBlend = 1f;

		public event Defines.OnWindowUpdate OnChangeTexture;
		public event Defines.BasicWindowDelegate OnAlphaBlend;

		protected cuiTexturedWindow(cuiWindow parent, string name, string path)
			: base(parent, name)
		{
			if (path != null && path != string.Empty)
			{
				resourcePath.RawValue = path;
			}
		}

		/// <summary>
		/// Makes a textured window for the path; the window takes the texture's size.
		/// </summary>
		public static cuiTexturedWindow makeTexturedWindow(cuiWindow parent, string path, string name = "")
		{
			cuiTexturedWindow ret = cuiTexturedWindow_Unity.makeTexturedWindow_Unity(parent, path == null ? string.Empty : path, name);
			if (ret.ResourcePath != string.Empty)
			{
				ret.applyResourcePath(ret.ResourcePath);
				Vector2i native = ret.getNativeSize();
				if (native.x > 0 && native.y > 0) ret.Size = native;
			}
			return ret;
		}

		public string TexturePath
		{
			get { return ResourcePath; }
			set { setTexturePath(value); }
		}

		public virtual void setTexturePath(string path)
		{
			ResourcePath = path;
		}

		/// <summary>
		/// Takes the texture itself; the base has nothing to hold it in.
		/// </summary>
		public virtual void setTexture(Texture texture)
		{
			distributeOnChangeTexture();
		}

		public void distributeOnChangeTexture()
		{
			if (OnChangeTexture != null) OnChangeTexture();
		}

		public virtual FitStyle Fit
		{
			get { return fit; }
			set { fit = value; }
		}

		/// <summary>
		/// The size drawn: the window size, with one side set from the native aspect ratio when
		/// the fit constrains by the other.
		/// </summary>
		public virtual Vector2i getRenderSize()
		{
			Vector2i native = getNativeSize();
			Vector2i size = Size;
			if (fit == FitStyle.CONSTRAIN_BY_HEIGHT && native.y != 0)
			{
				size.x = (int)(native.x * ((float)size.y / native.y));
			}
			else if (fit == FitStyle.CONSTRAIN_BY_WIDTH && native.x != 0)
			{
				size.y = (int)(native.y * ((float)size.x / native.x));
			}
			return size;
		}

		public float AlphaBlend
		{
			get { return alphaBlend; }
			set
			{
				if (alphaBlend != value)
				{
					alphaBlend = value;
					if (alphaBlend < 1f) enableAlpha = true;
					if (OnAlphaBlend != null) OnAlphaBlend(this);
				}
			}
		}

		public bool EnableAlpha
		{
			get { return enableAlpha; }
			set
			{
				if (enableAlpha != value)
				{
					enableAlpha = value;
					if (OnAlphaBlend != null) OnAlphaBlend(this);
				}
			}
		}

		public override System.Type getUnityType()
		{
			return typeof(cuiTexturedWindow);
		}

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attribs = base.getWindowDataAttributes();
			if (Fit != FitStyle.NONE) attribs.Add(cuiFactory.makeFitStyleAttr(Fit.ToString()));
			if (alphaBlend != 1f) attribs.Add(cuiFactory.makeAttr("AlphaBlend", AlphaBlend.ToString()));
			if (enableAlpha) attribs.Add(cuiFactory.makeAttr("EnableAlpha", EnableAlpha.ToString()));
			return attribs;
		}

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			for (int i = 0; i < attributes.Count; ++i)
			{
				cuiAttributePair pair = attributes[i];
				switch (pair.Key)
				{
					case "TexturePath":
						setTexturePath(pair.Value);
						break;
					case "FitStyle":
						Fit = (FitStyle)System.Enum.Parse(typeof(FitStyle), pair.Value, true);
						break;
					case "AlphaBlend":
						AlphaBlend = float.Parse(pair.Value);
						break;
					case "EnableAlpha":
						EnableAlpha = bool.Parse(pair.Value);
						break;
					default:
						break;
				}
			}
		}
	}
}
