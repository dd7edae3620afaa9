/*
 * A pop-up that closes itself when its child window named "Button" is released, then raises
 * OnDismissed. The handler is attached in start and removed in end, so each start/end pair leaves
 * no handler behind.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle;                              
using Castle.Utilities;
using Castle.Layouts;
using Castle.Generics;

using CyleTia;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.DismissablePopUpWidget")]
	public class DismissablePopUpWidget : PopUpWidget, iObservableEventPath
	{
		public DismissablePopUpWidget()
		{
			DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PopupWidget/DismissablePopupWidget.xml";
		}
		
		cuiButton dismiss;
		public override void start ()
		{
			base.start();
			// If no window has that name, or it is not a cuiButton, the result is null and the
			// pop-up has no dismiss control.
			dismiss = TopWindow.getWindowByName("Button") as cuiButton;
			if( dismiss != null ){
				dismiss.onReleaseDelegate += Dismiss;
			}
		}
		
		public override void end ()
		{
			base.end ();
			if( dismiss != null ){
				dismiss.onReleaseDelegate -= Dismiss;
			}
		}
		
		void Dismiss(cuiButton sender)
		{
			// Hides before firing, so OnDismissed listeners see the pop-up already hidden.
			Hide();
			OnDismissed.fire(this);
		}
		[XmlIgnore]
		public ObservableEvent<DismissablePopUpWidget> OnDismissed = new ObservableEvent<DismissablePopUpWidget>();
	}
}
