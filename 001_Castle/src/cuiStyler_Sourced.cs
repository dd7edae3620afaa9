using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// A styler that places or sizes its Target from another window, the Source. The Source is
	/// saved as a path from the Target.
	/// </summary>
	public abstract class cuiStyler_Sourced : cuiStyler_Base
	{
		protected cuiWindow source = null;

		public cuiStyler_Sourced() : base()
		{
		}

		public cuiStyler_Sourced(cuiStyler_Sourced copy) : base(copy)
		{
			Source = copy.source;
		}

		/// <summary>
		/// Setting a source moves the source events from the old window to the new one and
		/// applies.
		/// </summary>
		public cuiWindow Source
		{
			get { return source; }
			set
			{
				if (value == source) return;
				if (source != null)
				{
					removeSourceEvents(source);
				}
				source = value;
				if (source != null)
				{
					addSourceEvents(source);
					autoApply();
				}
			}
		}

		protected virtual void addSourceEvents(cuiWindow source)
		{
		}

		protected virtual void removeSourceEvents(cuiWindow source)
		{
		}

		public override void destroy()
		{
			Source = null;
			base.destroy();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> attrList = base.getSerialAttributes();
			if (source != null && target != null)
			{
				attrList.Add(cuiFactory.makeAttr("Source", target.getPathToAnyRelative(source)));
			}
			return attrList;
		}

		/// <summary>
		/// "Source" is a path from the target; an empty path is the target itself.
		/// </summary>
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);
			if (attrList == null) return;
			foreach (cuiAttributePair pair in attrList)
			{
				if (pair.Key == "Source" && target != null)
				{
					cuiWindow found = pair.Value == string.Empty ? target : target.getWindowByPath(pair.Value);
					if (found == null)
					{
						UnityEngine.Debug.LogWarning("cuiStyler_Sourced: no source window at [" + pair.Value + "] from " + target.Name);
					}
					Source = found;
				}
			}
		}
	}
}
