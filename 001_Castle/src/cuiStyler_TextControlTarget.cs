using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// A sourced styler whose Target is a text control: TargetText is the Target seen as a
	/// cuiTextControl (null when it is not one), with its own text events.
	/// </summary>
	public abstract class cuiStyler_TextControlTarget : cuiStyler_Sourced
	{
		public cuiStyler_TextControlTarget() : base()
		{
		}

		public cuiStyler_TextControlTarget(cuiStyler_TextControlTarget copy) : base(copy)
		{
		}

		public cuiTextControl TargetText
		{
			get { return target as cuiTextControl; }
		}

		protected override void addTargetEvents(cuiWindow target)
		{
			base.addTargetEvents(target);
			cuiTextControl text = target as cuiTextControl;
			if (text != null)
			{
				addTargetEvents(text);
			}
		}

		protected override void removeTargetEvents(cuiWindow target)
		{
			cuiTextControl text = target as cuiTextControl;
			if (text != null)
			{
				removeTargetEvents(text);
			}
			base.removeTargetEvents(target);
		}

		protected virtual void addTargetEvents(cuiTextControl target)
		{
		}

		protected virtual void removeTargetEvents(cuiTextControl target)
		{
		}
	}
}
