using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Base of the stylers: keeps the Target window (the styler latches onto it), applies itself
	/// when the target is set, changes parent or size, or gets a window manager, and saves its
	/// type, name and attributes as cuiStylerDataType.
	/// </summary>
	public abstract class cuiStyler_Base : cuiStyler
	{
		protected cuiWindow target = null;
		protected bool preventFallacy = false;
		protected string name = null;

		public cuiStyler_Base()
		{
		}

		/// <summary>
		/// Copies the name only; the copy gets its own Target.
		/// </summary>
		public cuiStyler_Base(cuiStyler_Base copy)
		{
			name = copy.name;
		}

		public abstract void apply();

		/// <summary>
		/// A new styler of the same type with the same saved attributes and no target.
		/// </summary>
		public virtual cuiStyler copy()
		{
			cuiStyler_Base styler = (cuiStyler_Base)Activator.CreateInstance(GetType());
			styler.name = name;
			styler.setSerialAttributes(getSerialAttributes(), null);
			return styler;
		}

		/// <summary>
		/// What the styler does on its own when the target changes: apply.
		/// </summary>
		protected virtual void autoApply()
		{
			apply();
		}

		/// <summary>
		/// Setting a target moves the styler from the old window's styler list to the new one's
		/// and applies it.
		/// </summary>
		public virtual cuiWindow Target
		{
			get { return target; }
			set
			{
				if (value == target) return;
				if (target != null)
				{
					removeTargetEvents(target);
					target.removeStyler(this);
				}
				target = value;
				if (target != null)
				{
					addTargetEvents(target);
					target.addStyler(this);
					autoApply();
				}
			}
		}

		public cuiWindow StylerLatch
		{
			get { return target; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public virtual void destroy()
		{
			Target = null;
		}

		public void WindowManagerChange(cuiManagedObject sender)
		{
			autoApply();
		}

		protected virtual void addTargetEvents(cuiWindow target)
		{
			target.OnParentEvent += targetChangeEvent;
			target.OnSizeEvent += targetChangeEvent;
		}

		protected virtual void removeTargetEvents(cuiWindow target)
		{
			target.OnParentEvent -= targetChangeEvent;
			target.OnSizeEvent -= targetChangeEvent;
		}

		private void targetChangeEvent(cuiWindow sender)
		{
			autoApply();
		}

		/// <summary>
		/// The layout data of ancestorOfTarget with the target's node holding the position and size
		/// this styler would give it (unchanged for a styler that places nothing).
		/// </summary>
		public virtual cuiWindowDataType calcAppliedWindowData(cuiWindow ancestorOfTarget)
		{
			if (Target == null)
			{
				throw new Exception("cuiStyler_Base.calcAppliedWindowData: Target == NULL");
			}
			string path = Target.getPathToParent(ancestorOfTarget);
			if (path == string.Empty && Target != ancestorOfTarget)
			{
				throw new Exception("cuiStyler_Base.calcAppliedWindowData: ancestorOfTarget is NOT ancestor of Target Window");
			}
			cuiWindowDataType root = ancestorOfTarget.getWindowData();
			cuiWindowDataType node = Target == ancestorOfTarget ? root : cuiWindowDataType.getWdtByPath(path, root);
			WindowRegion newRegion;
			cuiWindowRegionStyler regionStyler = this as cuiWindowRegionStyler;
			if (node != null && regionStyler != null && regionStyler.calculateRegion(Target, Target.WindowRegion, out newRegion))
			{
				node.removeAttribute("Pos");
				node.removeAttribute("RelativePos");
				node.removeAttribute("Size");
				node.removeAttribute("RelativeSize");
				node.addAttribute(cuiFactory.makeAttr("Pos", newRegion.Pos));
				node.addAttribute(cuiFactory.makeAttr("Size", newRegion.Size));
			}
			return root;
		}

		#region Serialization
		public virtual Type getUnityType()
		{
			return GetType();
		}

		/// <summary>
		/// Type is the class name that cuiFactory registers the styler under.
		/// </summary>
		public cuiStylerDataType getSerialData()
		{
			cuiStylerDataType data = new cuiStylerDataType();
			data.type = getUnityType().Name;
			data.name = name;
			data.attributes = getSerialAttributes();
			return data;
		}

		public virtual List<cuiAttributePair> getSerialAttributes()
		{
			return new List<cuiAttributePair>();
		}

		public void mergeSerialData(cuiStylerDataType data)
		{
			if (data.name != null) name = data.name;
			setSerialAttributes(data.attributes, target);
		}

		/// <summary>
		/// relativeTo is the window the styler is made for: it becomes the Target.
		/// </summary>
		public virtual void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			if (relativeTo != null)
			{
				Target = relativeTo;
			}
		}
		#endregion
	}
}
