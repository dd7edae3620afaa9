using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Sizes the target text's font from the Source height: the font size is the source height
	/// plus RelativeOffset.y of it, kept between RelativeRange.x and RelativeRange.y times the
	/// font size the text had when the styler took it. A Target that is no text control passes
	/// the size to the text controls inside it.
	/// </summary>
	public class cuiStylerSimpleTextSize : cuiStyler_TextControlTarget
	{
		Vector2f relativeRange = new Vector2f(0f, 1f);
		Vector2f relativeOffset = Vector2f.ZERO;
		Dictionary<cuiTextControl, dtFontInterface> originalFonts = new Dictionary<cuiTextControl, dtFontInterface>();

		public cuiStylerSimpleTextSize() : base()
		{
		}

		public cuiStylerSimpleTextSize(cuiStylerSimpleTextSize copy) : base(copy)
		{
			relativeRange = copy.relativeRange;
			relativeOffset = copy.relativeOffset;
		}

		/// <summary>
		/// Smallest and largest font size, as factors of the text's own font size.
		/// </summary>
		public Vector2f RelativeRange
		{
			get { return relativeRange; }
			set
			{
				relativeRange = value;
				apply();
			}
		}

		/// <summary>
		/// Added to the source size, as a fraction of it (y is used).
		/// </summary>
		public Vector2f RelativeOffset
		{
			get { return relativeOffset; }
			set
			{
				relativeOffset = value;
				apply();
			}
		}

		public override void apply()
		{
			if (preventFallacy || Target == null || Source == null || Target.WindowManager == null)
			{
				return;
			}
			preventFallacy = true;
			List<cuiTextControl> texts = TargetText != null ? new List<cuiTextControl> { TargetText } : Target.getAllSubWindowsByType<cuiTextControl>();
			float wanted = Source.Size.y * (1f + relativeOffset.y);
			foreach (cuiTextControl text in texts)
			{
				dtFontInterface original;
				if (!originalFonts.TryGetValue(text, out original))
				{
					original = text.Font;
					if (original == null) continue;
					originalFonts[text] = original;
				}
				float size = UnityEngine.Mathf.Clamp(wanted, relativeRange.x * original.FontSize, relativeRange.y * original.FontSize);
				if (text.Font != null && text.Font != original && text.Font.FontSize == size) continue;
				text.Font = dtFont.makeFont(null, "Temp", original.FontPath, original.FontColor, size, original.FontStyle, original.FontVertAlign, original.FontHorAlign);
			}
			preventFallacy = false;
		}

		public override cuiStyler copy()
		{
			return new cuiStylerSimpleTextSize(this);
		}

		/// <summary>
		/// Puts back the fonts the texts had before.
		/// </summary>
		protected override void removeTargetEvents(cuiWindow target)
		{
			foreach (KeyValuePair<cuiTextControl, dtFontInterface> pair in originalFonts)
			{
				pair.Key.Font = pair.Value;
			}
			originalFonts.Clear();
			base.removeTargetEvents(target);
		}

		protected override void addSourceEvents(cuiWindow source)
		{
			source.OnSizeEvent += sourceEvent;
		}

		protected override void removeSourceEvents(cuiWindow source)
		{
			source.OnSizeEvent -= sourceEvent;
		}

		protected void sourceEvent(cuiWindow sender)
		{
			apply();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> attrList = base.getSerialAttributes();
			attrList.Add(cuiFactory.makeAttr("RelativeRange", relativeRange));
			attrList.Add(cuiFactory.makeAttr("RelativeOffset", relativeOffset));
			return attrList;
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
					case "RelativeRange":
						relativeRange = cuiFactory.parseVector2f(pair.Value);
						break;
					case "RelativeOffset":
						relativeOffset = cuiFactory.parseVector2f(pair.Value);
						break;
				}
			}
			apply();
		}
	}
}
