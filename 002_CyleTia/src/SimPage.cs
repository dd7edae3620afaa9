/*
 * Base class for simulation pages. On start it finds the reset button, title area, text tray and
 * tray label in the layout, logs a warning for each one that is missing, and wires the reset
 * button to OnUIReset. It also drives an optional horizontal time slider: the slider button is
 * dragged while clicked, and its position maps to sliderVal. Reset recentres the button and zeroes
 * the value. Subclasses use TitleArea, TextTray and SetTrayText to change what the page shows.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;

public class SimPage : BytePageModel {

	cuiButton pause;
	protected cuiButton ik;
	cuiButton testButton;

	protected cuiWindow TitleArea;
	protected cuiWindow TextTray;
	protected cuiLabel TextLabel;

	protected cuiWindow TimeSlider;
	cuiButton sliderButton;
	cuiGameObjectWindow sliderBar;
	bool sliderClicked;
	public bool sliderHidden;
	public float sliderVal;
	int halfSliderButonSizeX;
	int halfSliderBarSizeX;
	
	public SimPage () {}
	
	public SimPage (string resourcePath) : base (resourcePath) {}

	public override void start(){
		loadUI();
		base.start();
	}
	
	void loadUI () {
		ik = TopWindow.getWindowByName("Reset.cuiButton") as cuiButton;
		if(ik == null) {
			Debug.LogWarning("No reset button found in the layout.");
		} else {
			ik.onClickDelegate += OnUIReset;
		}
		
		TitleArea = TopWindow.getWindowByName("TitleArea");
		if (TitleArea == null) {
			Debug.LogWarning("No TitleArea found in the layout.");
		}
		
		TextTray = TopWindow.getWindowByName("TextTray");
		if (TextTray == null) {
			Debug.LogWarning("No TextTray found in the layout.");
		} else {
			TextLabel = TextTray.getWindowByName("line1.cuiLabel") as cuiLabel;
			if (TextLabel == null) {
				Debug.LogWarning("No TextLabel found in the layout.");
			}
		}

		// sliderButton stays null unless TimeSlider is a cuiGameObjectWindow with a child named
		// Button, and the null checks below then skip the slider setup.
		sliderBar = TimeSlider as cuiGameObjectWindow;
		if (sliderBar == null) {
			Debug.LogWarning("sliderBar is null.");
		} else {
			sliderButton = TimeSlider.getWindowByName("Button") as cuiButton;
		}

		if (sliderButton != null) {
			sliderButton.onClickDelegate += onSliderClick;
			sliderButton.onReleaseDelegate += onSliderRelease;
			StylerSheet.applyTimeSliderButtonStyle(sliderButton);
		}

	}
	
	protected override void OnShow (cuiWindow sender, bool show) {
		base.OnShow (sender, show);
		if(show) {

		} else {
			if(TimeSlider != null) {
				TimeSlider.Show = false;
			}
		}
	}
	
	/// <summary>
	/// Resets only the slider; subclasses reach this through base.OnUIReset.
	/// </summary>
	protected override void OnUIReset (cuiButton sender) {
		ResetSliderPosition();
	}

	public void SetTrayText (string dtTextPath) {
		TextLabel.Text = dtManager.getDTManager().getText(dtTextPath, true);
	}

	public void HideTestButton () {
		if (testButton != null) testButton.Show = false;
	}

	public void ShowTestButton () {
		if (testButton != null) testButton.Show = true;
	}
	
	public void HideSlider () {
		sliderHidden = true;
		sliderBar.Show = false;
		if (sliderButton != null) {
			sliderButton.Show = false;
		}
	}

	public void ShowSlider () {
		sliderHidden = false;
		sliderBar.Show = true;
		if (sliderButton != null) {
			sliderButton.Show = true;
		}
	}

	/// <summary>
	/// onSliderMove does nothing unless this flag is set, so dragging lasts from this click until
	/// onSliderRelease.
	/// </summary>
	public void onSliderClick (cuiButton sender) {
		sliderClicked = true;
		MusicManager.playClick();
	}
	
	public void onSliderRelease (cuiButton sender) {
		sliderClicked = false;
	}

	private void CalcualateSliderInts () {
		if (sliderButton != null) {
			halfSliderButonSizeX = (int)(sliderButton.Size.x * 0.5f);
			halfSliderBarSizeX = (int)(sliderBar.Size.x * 0.5f);
		}
	}

	public void ResetSliderPosition () {

		CalcualateSliderInts();

		if (sliderButton != null) {
			// Centres the button on the bar: x is half the bar width minus half the button width,
			// and y is worked out the same way from the heights.
			sliderButton.Pos = new Vector2i(halfSliderBarSizeX - halfSliderButonSizeX, -(sliderButton.Size.y * 0.5f) + sliderBar.Size.y * 0.5f);
		}
		sliderVal = 0f;
	}

	public void lockSlider () {
		if (sliderButton != null) {
			sliderButton.State = cuiButton.ButtonState.Disabled;
		}
	}

	public void unlockSlider () {
		if (sliderButton != null) {
			sliderButton.State = cuiButton.ButtonState.Normal;
		}
	}
	
	/// <summary>
	/// While the button is held, the pointer position is offset so the pointer sits at the button
	/// centre, then scaled into sliderVal. Example with a bar 200 wide and a button 20 wide: a
	/// pointer 150 past the bar's left edge gives x = 140, which lies inside -10..190. Since 140 -
	/// 100 + 10 &gt; 0, sliderVal = (140 - 100) / 90 ≈ 0.44. Values approach 1 near the right end
	/// and -1 near the left end.
	/// </summary>
	public void onSliderMove (cuiMouseEvent ev) {
		if(sliderClicked) {
			CalcualateSliderInts();

			int x = ev.Pos.x - halfSliderButonSizeX - sliderBar.ScreenPos.x;
			// Pointer positions outside the bar are ignored, and the button and sliderVal keep
			// their last values.
			if(x>-halfSliderButonSizeX && x < (sliderBar.Size.x - halfSliderButonSizeX)) {
				sliderButton.Pos = new Vector2i(x, sliderButton.Pos.y);
				if ((x - halfSliderBarSizeX + halfSliderButonSizeX) > 0) {
					sliderVal =  (float)(x - halfSliderBarSizeX)/(float)((halfSliderBarSizeX - halfSliderButonSizeX));
				} else {
					sliderVal =  (float)(x - halfSliderBarSizeX)/(float)((halfSliderBarSizeX + halfSliderButonSizeX));
				}
			}
		}
	}
}
