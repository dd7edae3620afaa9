using UnityEngine;

using Castle.Generics;
using CyleTia;
using Castle.Serialization;
using CyleTia.Case;
using Page = CyleTia.Case.Page;

///<summary> PageUIModel is a page that executes methods on a page after the UI has been loaded. </summary>
public class PageUIModel : Page
{
	[Attribute("EditorHide","",null)]
	public ObservableEvent PageUIModel_OnComplete = new ObservableEvent();

    public PageUIModel()
        : base()
    {
    }

    public PageUIModel(string layout)
        : base()
    {
    }
    /// <summary>
    /// The base completion runs before this page's own OnComplete event fires.
    /// </summary>
    protected override void Completed(Page sender, string UID)
    {
        base.Completed(sender, UID);
		
		PageUIModel_OnComplete.fire();
    }
}
