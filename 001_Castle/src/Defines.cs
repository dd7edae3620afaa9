/*
 * Holds the settings, enums and delegate signatures that the castle UI code shares, plus one
 * conversion from the project's own key codes to Unity's KeyCode. The two static fields are
 * process-wide state, read and written through the class itself rather than through an instance.
 * The enums name the back ends, window dimensions, alignments, keys and screen ratios, and the
 * delegates fix the handler signatures for window, button, dialog, text, radio-button and input
 * events. ToUnityKeyCode is the class's only method; it keeps no state, so it can be called at any
 * time without setup.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;
using Castle.Utilities;

namespace Castle
{
    /// <summary>
    /// Castle Defines: This class contains enums used across all castle modules
    /// </summary>
    public class Defines
    {
        /// <summary>
        /// Public static and writable, so one assignment switches the back end for every reader in
        /// the process; it starts as UNITY3D, not UNITY_GUI.
        /// </summary>
        public static CastleImplementation UseCastleImpl = CastleImplementation.UNITY3D;
        /// <summary>
        /// Global switch shared by all windows; it starts off (false).
        /// </summary>
        public static bool ShowDebugWindowBorders=false;
        /// <summary>
        /// Members without explicit values count up from 0: UNITY_GUI is 0, UNITY3D is 1 and so on
        /// up to NULL at 6.
        /// </summary>
        public enum CastleImplementation
        {
            UNITY_GUI,
            UNITY3D,
            // Back ends that callers test for but this project does not build; never selected.
            UNITY3DMOBILE,
            UNITY_NGUI,
            CUI,
            CAST_CUI,
            NULL,
            /// <summary>
            /// UNITY is an alias with the same value as UNITY_GUI (0), so the two compare equal and
            /// a switch cannot list both as separate cases.
            /// </summary>
            UNITY = UNITY_GUI
        };


        /// <summary>
        /// NONE is declared last, so default(WindowDimension) is HEIGHT (0), not NONE; code that
        /// wants "no dimension" must set NONE explicitly.
        /// </summary>
        public enum WindowDimension
        {
            HEIGHT,
            WIDTH,
            NONE
        };

        /// <summary>
        /// The delegates below fix handler signatures only; each one keeps no state of its own and
        /// is subscribed to and raised by the event owners.
        /// </summary>
        public delegate void BasicDelegate(object sender);
        /// <summary>
        /// The optional sender parameter belongs to the delegate's signature, so code invoking the
        /// delegate may leave the argument out and the handler then receives null.
        /// </summary>
        public delegate void BasicWindowDelegate(cuiWindow sender = null);
        public delegate void OnRegionDelegate(Regioni pos);
        public delegate void OnWindowShow(cuiWindow sender, bool show);
        public delegate void OnWindowFocus(cuiWindow sender, bool focused);
        public delegate void OnWindowUpdate();

        /// <summary>
        /// NONE is given the value 0, so a field of this type that is never set reads as NONE.
        /// </summary>
        public enum AlignmentHorizontal
        {
            NONE   = 0,
            LEFT   = 1,
            CENTER = 2,
            RIGHT  = 3
        };

        /// <summary>
        /// As with the horizontal enum, NONE is 0 and is therefore the default value.
        /// </summary>
        public enum AlignmentVertical
        {
            NONE   = 0,
            TOP    = 1,
            MIDDLE = 2,
            BOTTOM = 3
        };

        /// <summary>
        /// One callback carries both axes, so a handler sees the horizontal and vertical alignment
        /// change together.
        /// </summary>
        public delegate void AlignmentDelegate(AlignmentHorizontal horz, AlignmentVertical vert);
        public delegate void VectorDelegate(object sender, Vector2i vec); 
        public delegate void OnPositionDelegate(Vector2i pos);
        public delegate void OnButtonEvent(cuiButton sender);
        public delegate void OnButtonActionEvent(cuiButton sender, string message);
        public delegate void OnDialogEvent(cuiDialog sender, cuiDialog.DialogResponse response); 
        public delegate void OnAnimationStateChangedDelegate(cuiAnimatedTexturedWindow sender, cuiAnimatedTexturedWindow.AnimationState state);
        /// <summary>
        /// Unlike the single-event delegates further down, this one hands over a whole list of
        /// input events in one call.
        /// </summary>
        public delegate void InputEventDelegate(List<cuiInputEvent> ev);
        public delegate void SetStringDelegate(string str);
        public delegate void SetDtTextDelegate(dtTextInterface text);
        public delegate void SetDtFontDelegate(dtFontInterface font);
        public delegate void SetObjectDelegate(object obj);
        public delegate void GameObjectWindowDelegate(cuiWindow sender, GameObject gameObject);
        public delegate void ChildWindowDelegate(cuiWindow sender, cuiWindow child);
        public delegate void OnRadioButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum);
        /// <summary>
        /// Returns bool rather than void, so the handler's answer reaches the caller; if several
        /// handlers are combined, the caller sees only the last one's return value.
        /// </summary>
        public delegate bool ValidateRadioStateSource(cuiRadioButton sender, cuiButton.ButtonState state);
        public delegate void OnTextEdit(cuiTextControl sender, string newValue);
        public delegate void OnLineSelected();
        public delegate void TextPickDelegate(cuiTextControl sender, int index, string phrase);
        public delegate void OnLoopStateChangeDelegate(cuiWindow sender, bool loop);
        public delegate void BasicObjectDelegate(cuiManagedObject sender);
        /// <summary>
        /// Same return rule as above: with several handlers combined, only the last handler's bool
        /// is returned.
        /// </summary>
        public delegate bool BasicValidateDelegate(object sender);
        /// <summary>
        /// The only delegate here that produces a value for the caller instead of receiving one.
        /// </summary>
        public delegate string GetStringDelegate();
        public delegate void PasteWindowDelegate(cuiWindow sender, bool cut);
        public delegate void MouseEventDelegate(cuiMouseEvent ev);
        public delegate void TouchEventDelegate(cuiTouchEvent ev);
        public delegate void KeyEventDelegate(cuiKeyEvent ev);
        public delegate void TouchGroupEventDelegate(cuiTouchGroupEvent ev);

        /// <summary>
        /// Keycodes
        /// </summary>    
        public enum Keycode
        {   
            /// <summary>
            /// Values count up from 0, so default(Keycode) is A, not NONE. These numbers do not
            /// match Unity's KeyCode numbers (KeyCode.A is 97), so a cast would give a different
            /// key; ToUnityKeyCode maps the members by name.
            /// </summary>
            A,
            B,
            C,
            D, 
            E,
            F,
            G,
            H, 
            J,
            K,
            L, 
            M,
            N,
            O,
            P,
            Q, 
            R,
            S,
            T,
            U, 
            V,
            W,
            X,
            Y, 
            Z,
            Alpha0,
            Alpha1,
            Alpha2,
            Alpha3,
            Alpha4,
            Alpha5,
            Alpha6,
            Alpha7,
            Alpha8,
            Alpha9,
            NumPad0,
            NumPad1,
            NumPad2,
            NumPad3,
            NumPad4,
            NumPad5,
            NumPad6,
            NumPad7,
            NumPad8,
            NumPad9,
            NumPadEnter,
            ENTER,
            SPACE,
            DELETE,
            BACKSPACE,
            CTRL_RIGHT,
            CTRL_LEFT,
            ALT_RIGHT,
            ALT_LEFT,
            COMMAND_RIGHT,
            COMMAND_LEFT,
            ESC,
            LEFT,
            RIGHT,
            UP,
            DOWN,
            /// <summary>
            /// NONE sits in the middle of the list, so inserting members before it changes its
            /// number; ToUnityKeyCode has no branch for it and sends it to KeyCode.None.
            /// </summary>
            NONE,
            TAB,
            SHIFT_LEFT,
            SHIFT_RIGHT,
            F1,
            F2, 
            F3,
            F4,
            F5, 
            F6,
            F7,
            F8,
            F9, 
            F10,
            F11,
            F12,
            F13,
            F14,
            F15,
            Period,
            NumPad_Period,
            Comma,
        };

        /// <summary>
        /// Resolution types
        /// </summary> 
        public enum ResolutionType
        {
	        /// <summary>
	        /// Every member has an explicit number, so reordering or inserting members does not
	        /// change the values already in use; ANY is 0 and is therefore the default.
	        /// </summary>
	        ANY           = 0,

	        // widescreen
	        RATIO_16_10   = 1,
	        RATIO_16_9    = 2,
	        RATIO_3_2     = 3,

	        // normal
	        RATIO_4_3     = 4,
            RATIO_5_4     = 5,

	        // custom
	        RATIO_FREE    = 6,

	        // phones
	        RATIO_IPHONE1 = 7,
	        RATIO_IPHONE4 = 8,
	        RATIO_IPHONE5 = 9,

	        // pads
	        RATIO_IPAD1   = 10,
	        RATIO_IPAD3   = 11
        };


        /// <summary>
        /// ToUnityKeyCode: Converts a user-defined-keycode to Unity.KeyCode.
        /// </summary>
        /// <param name="castleKeyCode"></param>
        /// <returns></returns>
        public static KeyCode ToUnityKeyCode(Keycode castleKeyCode)
        {
            // The tests run in order and the first match returns. Each member appears once, so
            // order matters only for speed; a key near the end, such as Comma, passes every
            // earlier test first.
            if (castleKeyCode == Keycode.A) return KeyCode.A;
            if (castleKeyCode == Keycode.B) return KeyCode.B;
            if (castleKeyCode == Keycode.C) return KeyCode.C;
            if (castleKeyCode == Keycode.D) return KeyCode.D;
            if (castleKeyCode == Keycode.E) return KeyCode.E;
            if (castleKeyCode == Keycode.F) return KeyCode.F;
            if (castleKeyCode == Keycode.G) return KeyCode.G;
            if (castleKeyCode == Keycode.H) return KeyCode.H;
            if (castleKeyCode == Keycode.J) return KeyCode.J;
            if (castleKeyCode == Keycode.K) return KeyCode.K;
            if (castleKeyCode == Keycode.L) return KeyCode.L;
            if (castleKeyCode == Keycode.M) return KeyCode.M;
            if (castleKeyCode == Keycode.N) return KeyCode.N;
            if (castleKeyCode == Keycode.O) return KeyCode.O;
            if (castleKeyCode == Keycode.P) return KeyCode.P;
            if (castleKeyCode == Keycode.Q) return KeyCode.Q;
            if (castleKeyCode == Keycode.R) return KeyCode.R;
            if (castleKeyCode == Keycode.S) return KeyCode.S;
            if (castleKeyCode == Keycode.T) return KeyCode.T;
            if (castleKeyCode == Keycode.U) return KeyCode.U;
            if (castleKeyCode == Keycode.V) return KeyCode.V;
            if (castleKeyCode == Keycode.W) return KeyCode.W;
            if (castleKeyCode == Keycode.X) return KeyCode.X;
            if (castleKeyCode == Keycode.Y) return KeyCode.Y;
            if (castleKeyCode == Keycode.Z) return KeyCode.Z;
            if (castleKeyCode == Keycode.Alpha0) return KeyCode.Alpha0;
            if (castleKeyCode == Keycode.Alpha1) return KeyCode.Alpha1;
            if (castleKeyCode == Keycode.Alpha2) return KeyCode.Alpha2;
            if (castleKeyCode == Keycode.Alpha3) return KeyCode.Alpha3;
            if (castleKeyCode == Keycode.Alpha4) return KeyCode.Alpha4;
            if (castleKeyCode == Keycode.Alpha5) return KeyCode.Alpha5;
            if (castleKeyCode == Keycode.Alpha6) return KeyCode.Alpha6;
            if (castleKeyCode == Keycode.Alpha7) return KeyCode.Alpha7;
            if (castleKeyCode == Keycode.Alpha8) return KeyCode.Alpha8;
            if (castleKeyCode == Keycode.Alpha9) return KeyCode.Alpha9;
            // The project's NumPad names map to Unity's Keypad names; for example NumPad7 returns
            // KeyCode.Keypad7.
            if (castleKeyCode == Keycode.NumPad0) return KeyCode.Keypad0;
            if (castleKeyCode == Keycode.NumPad1) return KeyCode.Keypad1;
            if (castleKeyCode == Keycode.NumPad2) return KeyCode.Keypad2;
            if (castleKeyCode == Keycode.NumPad3) return KeyCode.Keypad3;
            if (castleKeyCode == Keycode.NumPad4) return KeyCode.Keypad4;
            if (castleKeyCode == Keycode.NumPad5) return KeyCode.Keypad5;
            if (castleKeyCode == Keycode.NumPad6) return KeyCode.Keypad6;
            if (castleKeyCode == Keycode.NumPad7) return KeyCode.Keypad7;
            if (castleKeyCode == Keycode.NumPad8) return KeyCode.Keypad8;
            if (castleKeyCode == Keycode.NumPad9) return KeyCode.Keypad9;
            // The two Enter keys stay separate: NumPadEnter returns KeypadEnter, while ENTER
            // returns Return on the next line.
            if (castleKeyCode == Keycode.NumPadEnter) return KeyCode.KeypadEnter;
            if (castleKeyCode == Keycode.ENTER) return KeyCode.Return;
            if (castleKeyCode == Keycode.SPACE) return KeyCode.Space;
            if (castleKeyCode == Keycode.DELETE) return KeyCode.Delete;
            if (castleKeyCode == Keycode.BACKSPACE) return KeyCode.Backspace;
            // The left and right modifier keys each map to their own side, so a caller that wants
            // either Ctrl key must test both results.
            if (castleKeyCode == Keycode.CTRL_LEFT) return KeyCode.LeftControl;
            if (castleKeyCode == Keycode.CTRL_RIGHT) return KeyCode.RightControl;
            if (castleKeyCode == Keycode.ALT_LEFT) return KeyCode.LeftAlt;
            if (castleKeyCode == Keycode.ALT_RIGHT) return KeyCode.RightAlt;
            if (castleKeyCode == Keycode.COMMAND_LEFT) return KeyCode.LeftCommand;
            if (castleKeyCode == Keycode.COMMAND_RIGHT) return KeyCode.RightCommand;
            if (castleKeyCode == Keycode.ESC) return KeyCode.Escape;
            if (castleKeyCode == Keycode.LEFT) return KeyCode.LeftArrow;
            if (castleKeyCode == Keycode.RIGHT) return KeyCode.RightArrow;
            if (castleKeyCode == Keycode.UP) return KeyCode.UpArrow;
            if (castleKeyCode == Keycode.DOWN) return KeyCode.DownArrow;
            if (castleKeyCode == Keycode.TAB) return KeyCode.Tab;
            if (castleKeyCode == Keycode.SHIFT_LEFT) return KeyCode.LeftShift;
            if (castleKeyCode == Keycode.SHIFT_RIGHT) return KeyCode.RightShift;
            if (castleKeyCode == Keycode.F1) return KeyCode.F1;
            if (castleKeyCode == Keycode.F2) return KeyCode.F2;
            if (castleKeyCode == Keycode.F3) return KeyCode.F3;
            if (castleKeyCode == Keycode.F4) return KeyCode.F4;
            if (castleKeyCode == Keycode.F5) return KeyCode.F5;
            if (castleKeyCode == Keycode.F6) return KeyCode.F6;
            if (castleKeyCode == Keycode.F7) return KeyCode.F7;
            if (castleKeyCode == Keycode.F8) return KeyCode.F8;
            if (castleKeyCode == Keycode.F9) return KeyCode.F9;
            if (castleKeyCode == Keycode.F10) return KeyCode.F10;
            if (castleKeyCode == Keycode.F11) return KeyCode.F11;
            if (castleKeyCode == Keycode.F12) return KeyCode.F12;
            if (castleKeyCode == Keycode.F13) return KeyCode.F13;
            if (castleKeyCode == Keycode.F14) return KeyCode.F14;
            if (castleKeyCode == Keycode.F15) return KeyCode.F15;
            if (castleKeyCode == Keycode.Period) return KeyCode.Period;
            if (castleKeyCode == Keycode.NumPad_Period) return KeyCode.KeypadPeriod;
            if (castleKeyCode == Keycode.Comma) return KeyCode.Comma;
            // Reached for NONE and for any integer cast to Keycode that matches no branch above,
            // so unknown input never throws.
            return KeyCode.None;
        }
    };
}
