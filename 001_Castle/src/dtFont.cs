/*
 * A concrete font entry that holds a path, colour, size, style and two alignment strings, and can
 * be registered by UID in a dtManager. Each property setter stores a value only when it differs
 * and then raises OnAttributeChange. Both constructors subscribe updateUnityStyle to that event,
 * so the cached GUIStyle is rebuilt through dtFactory after every later change. The get and set
 * methods only read the fields or go through the properties. Changing the UID or the manager takes
 * the font out of the old dictionary entry before it is added again.
 */
using UnityEngine;

namespace Castle {
    public class dtFont : dtManagedObject, dtFontInterface, dtAliasable {
        /// <summary>
        /// Built lazily by UnityStyle and rebuilt on each change event; it stays null when
        /// dtFactory.makeGUIStyle throws.
        /// </summary>
        private GUIStyle unityStyle;
        protected float fontSize;
        protected string fontPath = string.Empty;
        protected string fontColor = string.Empty;
        protected string style = "normal";
        protected string vertAlign = "upper";
        protected string horAlign = "left";

        /// <summary>
        /// The copy gets a null manager and an empty UID, so it is local (isLocal returns true) and
        /// no manager stores it. The attributes are copied before updateUnityStyle is subscribed,
        /// so no style is built here; the first read of UnityStyle builds it.
        /// </summary>
        public dtFont(dtFontInterface copyFont) : base(null, string.Empty) {

            FontPath = copyFont.FontPath;
            FontColor = copyFont.FontColor;
            FontSize = copyFont.FontSize;
            FontStyle = copyFont.FontStyle;
            FontVertAlign = copyFont.FontVertAlign;
            FontHorAlign = copyFont.FontHorAlign;

            OnAttributeChange += updateUnityStyle;
        }

        /// <summary>
        /// Callers outside the class go through makeFont. The font is registered under the base UID
        /// before its attributes are set, which is harmless because the dictionary holds the
        /// reference.
        /// </summary>
        protected dtFont(dtManager manager, string uid, string fontPath = "", string fontColor="", float fontSize=0, 
			string style = "normal", string vAlign="upper", string hAlign="left"): base(manager, uid) {

			if (manager != null) {
				manager.addFont(this);
			}

            FontPath = fontPath;
            FontColor = fontColor;
            FontSize = fontSize;
            // An empty style or alignment keeps the field default. For example, makeFont(m, "x",
            // p, c, 12) passes "" for all three, so the font keeps "normal", "upper" and "left".
            if (style != string.Empty) {
                FontStyle = style;
            }
            if (vAlign != string.Empty) {
                FontVertAlign = vAlign;
            }
            if (hAlign != string.Empty) {
                FontHorAlign = hAlign;
            }

            // The handler is subscribed only after the initial assignments, so those assignments
            // do not each build a GUIStyle.
            OnAttributeChange += updateUnityStyle;
		}
        
        // Creates a new dtFont and adds it to the text manager.
        public static dtFont makeFont(dtManager manager, string uid) {
            // Passes the same values as the field defaults, so apart from the registration the
            // result is the same as an empty font.
            dtFont ret = new dtFont(manager, uid, string.Empty, string.Empty, 0, "normal", "upper", "left");
            return ret;
        }
        public static dtFont makeFont(dtManager manager, string uid, string fontPath, string fontColor, 
			float fontSize, string style="", string vAlign="", string hAlign="") {

            dtFont ret = new dtFont(manager, uid, fontPath, fontColor, fontSize, style, vAlign, hAlign);
			return ret;
		}
        
        // Get methods.
		public string getFontPath() {
			return fontPath;
		}
		public float getSize() {
			return fontSize;
		}
		public string getFontColor() {
			return fontColor;
		}
		public string getStyle() {
			return style;
		}
		public string getVertAlign() {
			return vertAlign;
		}
		public string getHorAlign() {
			return horAlign;
		}

		// Set methods. They call the same methods as their property equivalents, but offer a familar syntax.
		public void setFontPath(string path) {
            FontPath = path;
		}
		public void setSize(float size) {
            FontSize = size;
        }
		public void setFontColor(string fcolor) {
            FontColor = fcolor;
        }
		public void setStyle(string fstyle) {
            FontStyle = fstyle;
        }
		public void setVertAlign(string valign) {
            FontVertAlign = valign;
        }
		public void setHorAlign(string halign) {
            FontHorAlign = halign;
        }

        // Font Attributes.

        public string FontPath {
            get { return fontPath; }
            set {
                // The equality guard stops events and style rebuilds when nothing changes.
                // FontSize compares floats exactly.
                if (fontPath != value) {
                    fontPath = value;
                    sendChangeEvent();
                }
            }
        }
        public float FontSize {
            get { return fontSize; }
            set {
                if (fontSize != value) {
                    fontSize = value;
                    sendChangeEvent();
                }
            }
        }
        public string FontColor {
            get { return fontColor; }
            set {
                if (fontColor != value) {
                    fontColor = value;
                    sendChangeEvent();
                }
            }
        }
        public string FontStyle {
            get { return style; }
            set {
                if (style != value) {
                    style = value;
                    sendChangeEvent();
                }
            }
        }
        public string FontVertAlign {
            get { return vertAlign; }
            set {
                if (vertAlign != value) {
                    vertAlign = value;
                    sendChangeEvent();
                }
            }
        }
        public string FontHorAlign {
            get { return horAlign; }
            set {
                if (horAlign != value) {
                    horAlign = value;
                    sendChangeEvent();
                }
            }
        }

        /// <summary>
        /// Writes both fields directly instead of going through the properties, then raises exactly
        /// one change event, even when neither value changed. An enum value that matches no branch
        /// leaves its field as it was.
        /// </summary>
        public void setAlignment(Defines.AlignmentVertical vert, Defines.AlignmentHorizontal horz)
        {
            if (vert == Defines.AlignmentVertical.BOTTOM)       { vertAlign = "lower"; }
            else if (vert == Defines.AlignmentVertical.MIDDLE)  { vertAlign = "middle"; }
            else if (vert == Defines.AlignmentVertical.TOP)     { vertAlign = "upper"; }

            if (horz == Defines.AlignmentHorizontal.LEFT)       { horAlign = "left"; }
            else if (horz == Defines.AlignmentHorizontal.CENTER){ horAlign = "center"; }
            else if (horz == Defines.AlignmentHorizontal.RIGHT) { horAlign = "right"; }

            sendChangeEvent();
        }

		public override string UID {
			get { return uid; }
			set {
				// The font is removed while the old UID is still current, so the manager drops the
				// entry under the old key before the font is re-added under the new one.
				if (value != uid) {
					if (manager != null) {
						manager.removeFont(this);
					}
					uid = value;
					if (manager != null) {
						manager.addFont(this);
					}
				}
			}
		}

        public GUIStyle UnityStyle {
            get {
                // If the last build threw, unityStyle is null and every read tries to build it
                // again.
                if (unityStyle == null) { updateUnityStyle(); }
                return unityStyle; 
            }
        }
		
        /// <summary>
        /// The parameter lets the method subscribe to OnAttributeChange; it is ignored.
        /// </summary>
        protected void updateUnityStyle(dtFontInterface a = null) {
            try {
                unityStyle = dtFactory.makeGUIStyle(this);
            }
            catch (System.Exception) {
                unityStyle = null;
            }
        }

		/// <summary>
		/// The old manager is read and the field cleared before removal. The new manager is then
		/// stored and registers the font. Passing null leaves the font local; dtManager.destroy
		/// does this for every font.
		/// </summary>
		public void setManager(dtManager mgr) {
			dtManager toRemoveFrom = manager;
			manager = null;

			if (toRemoveFrom != null) {
				toRemoveFrom.removeFont(this);
			}

			manager = mgr;
			if (manager != null) {
				manager.addFont(this);
			}
		}
		
		/// <summary>
		/// Always true, which ends the validity walk that dtFontAlias.isValid makes through alias
		/// chains.
		/// </summary>
		public bool isValid() {
			return true;
		}
		
		// Serialization Methods
		public virtual dtFontData getFontData() {
            return new dtFontData() {
                _uid = UID,
                _file = FontPath,
                _size = FontSize,
                _color = FontColor,
                _style = FontStyle,
                _vAlign = FontVertAlign,
                _hAlign = FontHorAlign
            };
		}

        public bool isLocal() {
            return Manager == null;
        }

        // Event Handling
        public event FontDelegate OnAttributeChange;
        protected void sendChangeEvent() {
            // The null check covers the case where no handler is subscribed.
            if (OnAttributeChange != null) {
                OnAttributeChange(this);
            }
        }
    }
}
