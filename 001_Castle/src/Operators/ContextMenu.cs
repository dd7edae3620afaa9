/*
 * Keeps a list of registered operators and a list of running operator instances behind a lazily
 * created singleton, which is always the desktop subclass. The desktop version listens to
 * window-manager mouse events. A button-1 press opens a popup listing each operator whose valid
 * check accepts that event, and a second press closes it. Picking a button destroys the popup and
 * starts the operator whose title equals the button text, passing it the mouse event that opened
 * the menu.
 */
using System;
using System.Collections.Generic;

namespace Castle.Operators
{
	using Castle.Generics;
	using Castle.Units;

	public class ContextMenu
	{
		//components
		protected List<Operator> operatorList = new List<Operator>();
		protected List<Operator> activeOperatorList = new List<Operator>();
		
		//singleton
		static ContextMenu inst = null;
		/// <summary>
		/// The first call builds a ContextMenu_Desktop, which also subscribes it to mouse events,
		/// so get() must not run before the window manager exists.
		/// </summary>
		public static ContextMenu get()
		{
			if (inst == null) {
				inst = new ContextMenu_Desktop();
			}

			return inst;
		}

		public static void addOperator(Operator oper)
		{
			get()._addOperator(oper);
		}

		/// <summary>
		/// Only the first operator whose Title matches is started. An unknown title does nothing.
		/// The new instance is begun before it is tracked as active.
		/// </summary>
		public static void beginOperator(string title, cuiInputEvent input)
		{
			foreach (Operator op in get().operatorList) {
				if (op.Title == title) {
					var ins = op.create(input);
					ins.begin();
					get().activeOperatorList.Add(ins);
					return;
				}
			}
		}

		protected virtual void _addOperator(Operator oper)
		{
			operatorList.Add(oper);
		}

		protected virtual void closeAll()
		{
			foreach (Operator oper in activeOperatorList) {
				oper.end();
			}
			activeOperatorList.Clear();
		}
	}

	public class ContextMenu_Desktop : ContextMenu
	{
		cuiWindow topWindow = null;
		cuiMouseEvent ev;
		public ContextMenu_Desktop()
		{
			cuiWindowManager_Unity.get().OnMouseEvent += new Defines.MouseEventDelegate(onMouse);
		}

		/// <summary>
		/// Button-1 presses alternate: one press opens the menu, the next closes it.
		/// </summary>
		protected void onMouse(cuiMouseEvent ev)
		{
			if (ev.isButton(1, cuiMouseEvent.MouseState.PRESS)) {
				if (topWindow != null) {
					//popup already open, so close it
					closeAll();
				} else {
					topWindow = cuiWindow.makeWindow(null);
					topWindow.Name = "Context Window";
					topWindow.Background = cuiTexturedWindow.makeTexturedWindow(topWindow, "CastleResources/Textures/shadeBackground", String.Empty);
					topWindow.Background.sizeRelativeToParent(1.0f, 1.0f);

					// Saved so that onOperationSelect can hand the opening event to the chosen
					// operator.
					this.ev = ev;
					//display menu
					int row = 0;
					foreach (Operator op in operatorList) {
						if (op.valid(ev)) {
							var but = cuiButton.makeButton(topWindow);
							but.Value = op.Title;
							// Buttons stack downward in 25-pixel rows. For example, the third
							// valid operator sits at y = 50.
							but.Pos = new Vector2i(0, row * 25);
							but.Size = new Vector2i(200, 25);
							but.onClickDelegate += new SenderDelegate<cuiButton>(onOperationSelect);

							row++;
						}
					}

					topWindow.Show = true;
					topWindow.Pos = ev.Pos;
					topWindow.Parent = cuiWindowManager_Unity.get().getTopWindow();
				}
			}
		}

		protected override void _addOperator(Operator oper)
		{
			base._addOperator(oper);
		}

		/// <summary>
		/// The popup is torn down before the operator begins, and topWindow is set to null so the
		/// next press opens a fresh menu.
		/// </summary>
		protected void onOperationSelect(cuiButton sender)
		{
			topWindow.Show = false;
			topWindow.Parent = null;
			topWindow.destroy();
			topWindow = null;

			ContextMenu.beginOperator(sender.Value, ev);
		}

		/// <summary>
		/// Hides and detaches the popup and resets topWindow, but does not destroy it.
		/// </summary>
		protected override void closeAll()
		{
			topWindow.Show = false;
			topWindow.Parent = null;
			topWindow = null;
		}
	}
}
