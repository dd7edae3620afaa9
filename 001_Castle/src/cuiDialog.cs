/*
 * Builds a 400 by 350 window at (400,350), with a text label across its top 300 pixels and one or
 * two 100 by 50 buttons below the label. The dialog type chooses the button labels. A click
 * reports YES/OK from the first button or NO/CANCEL from the second through onDialogClose. Nothing
 * else happens on a click in this class.
 */
using Castle;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Dialogs should be created relative to the global root window.
	/// </summary>
    public class cuiDialog : cuiWindow
    {
        public enum DialogType {
            YES_NO,
            OK,
            OK_CANCEL
        }
        /// <summary>
        /// OK shares the value of YES and CANCEL shares the value of NO, so a handler sees the same
        /// value for Ok and Yes, and the same for Cancel and No.
        /// </summary>
        public enum DialogResponse{
            YES,
            OK=YES,
            NO,
            CANCEL=NO,
        }
		public event Defines.OnDialogEvent onDialogClose;

        protected cuiLabel label;
        protected cuiButton aButton, bButton;
        protected DialogType type;


        protected cuiDialog(cuiWindow parent,dtTextInterface text,DialogType type,string name)
            :base(parent, name)
        {
			// Position and size are set before the children are made. The label fills the area
			// above the button row at y=300.
			Pos =  new Vector2i(400,350);
			Size = new Vector2i (400, 350);
            label = cuiLabel.makeLabel(this, text, string.Empty);
            label.Size = new Vector2i(400, 300);
            
            createButtons(type);
        }

	
		public static cuiDialog makeDialog(cuiWindow parent, dtTextInterface text, DialogType type, string name = ""){
            cuiDialog ret = new cuiDialog (parent, text, type, name);
            return ret;
        }
        public static cuiDialog makeDialog(cuiWindow parent, string val, DialogType type, string name = ""){
            // Wraps the plain string in a dtText with no parent, so both overloads share the same
            // constructor path.
            dtText text = dtText.makeText(null, string.Empty,string.Empty);
            text.RawValue = val;
            return makeDialog(parent, text, type,name);
        }

        //Taken out of constructor to debug glitch.
        private void createButtons(DialogType type){
            this.type = type;

            // An OK dialog gets only aButton, left at its default position, and bButton stays
            // null.
            if(type==DialogType.OK){
                aButton = cuiButton.makeButton(this, "Ok");
                aButton.Size = new Vector2i(100, 50);
                aButton.OnClickDelegate += onButtonA;
            }else{
                if(type==DialogType.OK_CANCEL){
                    aButton = cuiButton.makeButton(this, "Ok");
                    bButton = cuiButton.makeButton(this, "Cancel");
                    aButton.OnClickDelegate += onButtonA;
                    bButton.OnClickDelegate += onButtonB;
                }else if(type==DialogType.YES_NO){
                    aButton = cuiButton.makeButton(this, "Yes");
                    bButton = cuiButton.makeButton(this, "No");
                    aButton.OnClickDelegate += onButtonA;
                    bButton.OnClickDelegate += onButtonB;
                }
                aButton.Size = new Vector2i(100, 50);
                bButton.Size= new Vector2i(100, 50);
                // The Yes/Ok button sits at the left edge and No/Cancel at x=300, so its 100-pixel
                // width ends at the dialog's 400-pixel right edge.
                aButton.Pos = new Vector2i(0, 300);
                bButton.Pos = new Vector2i(300 , 300);
            }
        }

        private void onButtonA(cuiButton sender){
            // Every dialog type reports YES here, which equals OK.
            DialogResponse response = DialogResponse.YES;
            if(type==DialogType.OK_CANCEL){
                response = DialogResponse.YES;
            }else if(type==DialogType.YES_NO){
                response = DialogResponse.YES;
            } 
            if(onDialogClose!=null){
                onDialogClose(this, response);
            }
        }
        private void onButtonB(cuiButton sender){
            // Every dialog type reports NO here, which equals CANCEL.
            DialogResponse response = DialogResponse.NO;
            if(type==DialogType.YES_NO){
                response = DialogResponse.NO;
            } 
            if(onDialogClose!=null){
                onDialogClose(this, response);
            }
        }
		/// <summary>
		/// Write-only. Each assignment adds another handler rather than replacing the last one, so
		/// assigning the same delegate twice makes it fire twice.
		/// </summary>
		public Defines.OnDialogEvent OnDialogClose{
			set{onDialogClose += value;}
		}
    }
}
