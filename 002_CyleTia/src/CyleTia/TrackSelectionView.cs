/*
 * Lets the user pick a track group. It loads the view layout and a separate button template.
 * Assigning trackList clones one radio button per group into TrackButtonGroup, centred
 * horizontally and stacked vertically. Clicking a button stores the matching group as the
 * controller model's CurrentTrackGroup and reveals Submit. The Submit and Back buttons, Enter, and
 * the 1 and 8 keys raise OnSubmit or OnBack. The Left and Right arrows step to the previous or
 * next group, wrapping around at either end, by clicking that group's button. moduleButtons and
 * _trackList are parallel lists, matched by index.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle;
using static Castle.Defines;
using Castle.Units;

namespace CyleTia {
	public class TrackSelectionView 
	{
		/*
			Private variables
		 */
				private TrackSelectionController		controller;

				private cuiWindow						topWindow;

				private cuiButton						buttonTemplate;		

				private cuiWindow						buttonParent;
				/// <summary>
				/// Parallel to _trackList: the button at index i stands for group i.
				/// </summary>
				private List<cuiRadioButton>			_moduleButtons = new List<cuiRadioButton>();
		   






		/*
		  XMLv2 Paths
		 */
				public string		buttonXMLPath = "BookEditor_SharedAssets/Resources/StandardLayouts/TrackSelectionButton.xml";	
				public string		viewXMLPath = "BookEditor_SharedAssets/Resources/StandardLayouts/TrackSelectionView.xml";	
		   


		
		/*
		  Public variables
		 */
			//buttons
				public   cuiButton						submitButton;
				public   cuiButton						backButton;

			//data
				private List<TrackGroup>			_trackList = new List<TrackGroup>();

				




		
		/*
		 * Events
		 */
				// send_	    -- managed object sends a signal
				// on___        -- managed object is told to activate or respond
				// do___		-- master controller is told to take some action (happpens after object has been told to respond
		
				public delegate void TrackSelectionViewEvent(TrackSelectionView sender);
				public event TrackSelectionViewEvent OnSubmit;
				public event TrackSelectionViewEvent OnBack;
		 










		/*
		 * 
		 * Init
		 * 
		 */
		public TrackSelectionView(TrackSelectionController controller)
		{		
			// cuiWindow loading layout
				var layoutReader = new cuiLayoutReader_XML();
						
				    layoutReader.loadFromResource( viewXMLPath );
				    this.topWindow = layoutReader.getTopWindow();
				    this.buttonParent = this.topWindow.getWindowByName("TrackButtonGroup");
			


			//buttons
				this.submitButton 	= this.topWindow.getWindowByName("SubmitButton")	as cuiButton;
				this.submitButton.onReleaseDelegate 	+= this.onSubmitButton;
				// Submit stays hidden until a track button is clicked, which is where
				// onModuleButtonEvent shows it.
				this.submitButton.Show = false;
				
				
				this.backButton 	= this.topWindow.getWindowByName("BackButton")	as cuiButton;
				this.backButton.onReleaseDelegate 	+= this.onBackButton_Release;
				this.backButton.Show = false;

			//hotkey inputs
				// Key strokes come from the window manager, which sees them all; the handler checks
				// that the view is shown.
				cuiWindowManager_Unity.get().OnKeyEvent += this.onKeyStroke;


			//Module Button Template
			    layoutReader.loadFromResource( buttonXMLPath );
			    // The same reader is reused, so this load replaces the view layout, whose top
			    // window was already taken. The template is never parented; it only supplies
			    // window data for the cloned buttons.
			    this.buttonTemplate = layoutReader.getTopWindow() as cuiButton;
			    

			    this.controller = controller;			    
		}
		    
		 




		/*
		 *  
		 * Properties
		 * 
		 */
		private List<cuiRadioButton> moduleButtons { get {return this._moduleButtons;} set {this._moduleButtons = value;} }


		public cuiWindow TopWindow { get { return this.topWindow; } }

		public List<TrackGroup> trackList { 
			
			// Buttons are appended but addressed by the loop index, so this assumes moduleButtons
			// starts empty, that is, the list is assigned only once.
			set { 
					this._trackList = value;
					
					// x is (parent width / 2 − button width / 2) / parent width; for example, 400
					// and 200 give 0.25, which centres the button. y is (relative height + 0.05) ·
					// i + 0.05; for example, a height of 0.1 puts buttons at 0.05, 0.20 and 0.35.
					for( int i=0; i<this._trackList.Count; i++)
					{
						// make a button
						this.moduleButtons.Add( cuiFactory.make(this.buttonTemplate.getWindowData(), this.buttonParent) as cuiRadioButton);
						
						// set name
						this.moduleButtons[i].Name = this._trackList[i].Name + "Button";
						
						// set text
						this.moduleButtons[i].Value = this._trackList[i].Name;

						// set pos
						this.moduleButtons[i].RelativePos = new Vector2f( (float) (this.buttonParent.Size.x/2 - this.moduleButtons[i].Size.x/2)/ (float) this.buttonParent.Size.x  , (this.moduleButtons[i].RelativeSize.y + 0.05) * i + 0.05f );
						
						// set event   
						this.moduleButtons[i].onClickDelegate += this.onModuleButtonEvent;
					}
					
			} 
		}
		











		/*
		 *  
		 * Events
		 *  
		 */
		// Helpers

			protected void onKeyStroke(cuiKeyEvent ev)
			{
				if (TopWindow.Show)
				{
					// Submit -- selected class
					if (ev.isKey(Keycode.ENTER, cuiKeyEvent.KeyState.PRESS))
					{
						this.send_OnSubmit();
					}

					else if (ev.isKey(Keycode.Alpha8, cuiKeyEvent.KeyState.PRESS))
					{
						this.send_OnBack();
					}
					else if (ev.isKey(Keycode.Alpha1, cuiKeyEvent.KeyState.PRESS))
					{
						this.send_OnBack();
					}

					// Move left
					else if (ev.isKey(Keycode.LEFT, cuiKeyEvent.KeyState.PRESS))
					{
						// With no current group, the last button is chosen. Otherwise the previous
						// index is used, and below 0 wraps to the last: with 3 groups and the
						// current one at 0, −1 becomes 2.
						var i = moduleButtons.Count - 1;
						
						if (this.controller.model.CurrentTrackGroup != null)
						{
							i = _trackList.IndexOf(this.controller.model.CurrentTrackGroup) - 1;
						}

						if (i < 0) i = moduleButtons.Count - 1;
						
						// Selection clicks the button rather than setting the model directly.
						this.moduleButtons[i].click(true);
					}

					// Move right
					else if (ev.isKey(Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS))
					{
						// With no current group, the first button is chosen. Otherwise the next
						// index is taken modulo the count: current 2 of 3 gives 3 % 3 = 0.
						var i = 0;
						
						if (this.controller.model.CurrentTrackGroup != null)
						{
							i = _trackList.IndexOf(this.controller.model.CurrentTrackGroup) + 1;
						}

						i %= _trackList.Count;

						this.moduleButtons[i].click(true);
					}
				}
			}








		/*
		 *  
		 * on___
		 * 
		 */
		 				private void onModuleButtonEvent(cuiButton sender)
						{
							// The sender's position in moduleButtons picks the group at the same
							// position in _trackList.
							this.submitButton.Show = true;

							// change active track
							this.controller.model.CurrentTrackGroup = this._trackList[ this.moduleButtons.IndexOf( (cuiRadioButton) sender )];
						}

						private void onSubmitButton(cuiButton sender)
						{
							this.send_OnSubmit();
						}
						/// <summary>
						/// Shared by the Submit button and the Enter key, so both reach listeners
						/// the same way.
						/// </summary>
						private void send_OnSubmit()
                        {
                            if (this.OnSubmit != null) this.OnSubmit(this);
                        }

						private void onBackButton_Release(cuiButton sender)
						{
							this.send_OnBack();
						}
						/// <summary>
						/// Shared by the Back button and the 1 and 8 keys.
						/// </summary>
						private void send_OnBack()
                        {
                            if (this.OnBack != null) this.OnBack(this);
                        }
		 // -----------------------------------------------------------






	 }
}
