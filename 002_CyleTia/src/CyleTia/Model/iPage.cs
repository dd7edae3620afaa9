using System.Collections.Generic;
using Castle;
using Castle.Generics;

namespace CyleTia
{
	/// <summary>
	/// Raised when a page asks to be saved or when its saved state changes.
	/// </summary>
	public delegate void DtSerialize();

	/// <summary>
	/// A page as the views and controllers see it: a Page itself or a PageRef to one.
	/// </summary>
	public interface iPage : iUnitModel
	{
		string Name { get; set; }
		string ReferenceID { get; set; }
		Page PageValue { get; }
		iSection Section { get; }
		iContainer Container { get; set; }

		bool isCompleted { get; set; }
		bool locked { get; set; }
		bool ShowInProgressBar { get; set; }
		bool subWindow { get; set; }
		bool showBackground { get; set; }
		string BackgroundColor { get; set; }
		Page.PageLayoutDestroy DestroyPreference { get; set; }

		string DefaultLayout { get; }
		string DefaultMainText { get; }
		string DefaultEtcText { get; }

		List<BlockCondition> Block { get; }
		List<Widget> Widgets { get; }
		BlockCondition getBlock(string name);

		void start(cuiWindow parent);
		void end();
		bool isSamePage(iPage p);

		event DtSerialize OnRequestSerialize;
		event DtSerialize OnTouched;
		ObservableEvent<BlockCondition, BlockConditionMessage> BlockCondition_ShowNext { get; set; }
		ObservableEvent<iPage, bool> OnShowInProgressBarChange { get; set; }
	}
}
