/*
 * Sets the target text control's width to its measured text width plus Padding, keeping its
 * height. It recomputes when the target is set, changes parent or size, gets a window manager or
 * has its text edited, and when Padding is set or loaded.
 */
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Makes the target text control as wide as its text (plus Padding), keeping its height, and
	/// follows text edits.
	/// </summary>
	public class cuiStylerTextWidthSize : cuiStyler_TextControlTarget
	{
		int padding = 0;

		public cuiStylerTextWidthSize() : base()
		{
		}

		public cuiStylerTextWidthSize(cuiStylerTextWidthSize copy) : base(copy)
		{
			padding = copy.padding;
		}

		/// <summary>
		/// Pixels added to the text width.
		/// </summary>
		public int Padding
		{
			get { return padding; }
			set
			{
				padding = value;
				apply();
			}
		}

		public override void apply()
		{
			if (preventFallacy || TargetText == null || TargetText.WindowManager == null)
			{
				return;
			}
			// Setting Size below raises the target's size event, which calls apply again; this
			// flag makes that nested call return at once.
			preventFallacy = true;
			// For example, a required width of 120 with Padding 8 gives 128.
			int width = TargetText.getRequiredWidth() + padding;
			if (width != TargetText.Size.x)
			{
				TargetText.Size = new Vector2i(width, TargetText.Size.y);
			}
			preventFallacy = false;
		}

		public override cuiStyler copy()
		{
			return new cuiStylerTextWidthSize(this);
		}

		protected override void addTargetEvents(cuiTextControl target)
		{
			target.onTextEditDelegate += onTextEdit;
		}

		protected override void removeTargetEvents(cuiTextControl target)
		{
			target.onTextEditDelegate -= onTextEdit;
		}

		protected void onTextEdit(cuiTextControl sender, string newValue)
		{
			apply();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> attrList = base.getSerialAttributes();
			attrList.Add(cuiFactory.makeAttr("Padding", padding));
			return attrList;
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			// The base may set the target and apply with the old padding first, so apply runs
			// again once Padding is read.
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair pair in attrList)
			{
				if (pair.Key == "Padding")
				{
					padding = cuiFactory.parseInt(pair.Value);
				}
			}
			apply();
		}
	}
}
