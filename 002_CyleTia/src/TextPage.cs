/*
 * Page model with a title area and a text tray whose label shows a text from the text manager; the
 * windows are looked up once loading finishes, after the base class's own handling.
 */
using UnityEngine;

using Castle;
using Castle.Utilities;

using CyleTia;
using CyleTia.Widgets;

public class TextPage : BytePageModel
{
	// general fields
	protected cuiWindow TitleArea;
	private cuiWindow TextTray;
	private cuiLabel TextLabel;

	public TextPage() : base()
	{
	}
	public TextPage(string resourcePath) : base(resourcePath)
	{
	}

	protected override void doneLoading()
	{
		base.doneLoading();
		loadUI();
	}

	/// <summary>
	/// The label is searched for inside TextTray, not TopWindow; a window of another type gives
	/// null through the as cast.
	/// </summary>
	private void loadUI()
	{
		TitleArea = TopWindow.getWindowByName("TitleArea");
		TextTray = TopWindow.getWindowByName("TextTray");
		TextLabel = TextTray.getWindowByName("line1.cuiLabel") as cuiLabel;
	}

	public void ShowTextTray(bool show)
	{
		if(show)
		{
			TextTray.Show = true;
		}
		else
		{
			TextTray.Show = false;
		}
	}

	public void HideTestButton()
	{
		
	}

	public void ShowTestButton()
	{
		
	}

	public void SetTrayText(string dtTextPath)
	{
		TextLabel.Text = dtManager.getDTManager().getText(dtTextPath);
	}

}
