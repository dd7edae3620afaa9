/*
 * A font entry with no attributes of its own that forwards to another font, named by UID and
 * looked up through its manager on every access. The get methods first check the alias chain and
 * return dtFont-like defaults when it does not resolve. The properties and UnityStyle use
 * AliasedFont directly. Change events from the target are re-raised as this alias's own
 * OnAttributeChange, so aliases of aliases pass changes along.
 */
using UnityEngine;

namespace Castle {
	public class dtFontAlias : dtManagedObject, dtFontInterface, dtAliasable {
		
        /// <summary>
        /// The target's UID, not a reference, so the current entry under that UID is used at each
        /// lookup.
        /// </summary>
        protected string aliasedFont = string.Empty;

        /// <summary>
        /// Set for the length of isValid. A nested call on the same alias returns false, which ends
        /// cycles. For example, if A aliases B and B aliases A, A sets its flag and asks B, B asks
        /// A, A returns false, and so both report invalid.
        /// </summary>
        private bool recursedAlias = false;

		protected dtFontAlias(dtManager manager, string uid) : base(manager, uid) {
			if (manager != null) {
				manager.addFont(this);
			}
		}

		// Create the alias and set it to the specified font.
		public static dtFontAlias makeFontAlias(dtManager manager, string uid, dtFontInterface aliasedFont) {
			// Only the target's UID is kept.
			return makeFontAlias(manager, uid, aliasedFont.getUID());
		}
		// Create an alias to a font with the specified UID.
		public static dtFontAlias makeFontAlias(dtManager manager, string uid, string aliasedFont) {
			// The change subscription is made only if the manager already holds the target.
			// Otherwise nothing is relayed until AliasedFont is assigned.
			dtFontAlias ret = new dtFontAlias(manager, uid);
			ret.aliasedFont = aliasedFont;
			if (manager != null) {
				dtFontInterface target = manager.getFont(ret.aliasedFont);
				if (target != null) {
					target.OnAttributeChange += ret.onAliasChange;
				}
			}
			return ret;
		}

		// All the methods from fonts.
		public string getFontPath() {
            // isValid walks the whole chain before AliasedFont is read. If any link fails, the
            // default below is returned.
            if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getFontPath();
				}
			}
			return string.Empty;
		}
		public float getSize() {
			if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getSize();
				}
			}
			return 0f;
		}
		public string getFontColor() {
            if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getFontColor();
				}
			}
			return string.Empty;
		}
		public string getStyle() {
            if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getStyle();
				}
			}
			return "normal";
		}
		public string getVertAlign() {
            if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getVertAlign();
				}
			}
			return "upper";
		}
		public string getHorAlign() {
            if (isValid()) {
				dtFontInterface f = AliasedFont;
				if (f != null) {
					return f.getHorAlign();
				}
			}
			return "left";
		}

        public bool isValid() {
            if (recursedAlias) {
                return false;
            }

            recursedAlias = true;
            bool retValue = false;
            if (Manager != null) {
                // getFont also searches the singleton manager's linked managers, so the target may
                // live in another manager.
                dtFontInterface fontInterface = Manager.getFont(aliasedFont);
                if (fontInterface !=  null && fontInterface.isValid()) {
                    retValue = true;
                }
            }
            recursedAlias = false;

            return retValue;
        }

		// Shortcuts, to allow the use of either set* or font.*
		public void setFontAlias(string alias) {
			// Changes only the stored UID. The event subscription stays on the previous target.
			aliasedFont = alias;
		}
		
        /// <summary>
        /// These require the target to resolve. With no manager or no font under aliasedFont,
        /// AliasedFont is null and the access throws NullReferenceException.
        /// </summary>
        public string FontPath {
            get { return AliasedFont.FontPath; }
            set { AliasedFont.FontPath = value; }
        }
        public float FontSize {
            get { return AliasedFont.FontSize; }
            set { AliasedFont.FontSize = value; }
        }
        public string FontColor {
            get { return AliasedFont.FontColor; }
            set { AliasedFont.FontColor = value; }
        }
        public string FontStyle {
            get { return AliasedFont.FontStyle; }
            set { AliasedFont.FontStyle = value; }
        }
        public string FontVertAlign {
            get { return AliasedFont.FontVertAlign; }
            set { AliasedFont.FontVertAlign = value; }
        }
		public string FontHorAlign {
            get { return AliasedFont.FontHorAlign; }
            set { AliasedFont.FontHorAlign = value; }
        }

		public dtFontInterface AliasedFont {
			get {
				if (Manager != null) {
					return Manager.getFont(aliasedFont);
				}
				return null;
			}
			// Needs a non-null Manager. The new UID is taken from value, but the subscription goes
			// to whatever font the manager resolves under that UID, which may be a different
			// object when value is not registered.
			set {
                dtFontInterface prevFont = Manager.getFont(aliasedFont);
                if (prevFont != null) {
                    prevFont.OnAttributeChange -= onAliasChange;
                }

				aliasedFont = value.getUID();

                dtFontInterface newFont = Manager.getFont(aliasedFont);
                if (newFont != null) {
                    newFont.OnAttributeChange += onAliasChange;
                }
			}
		}

        /// <summary>
        /// Unlike the get methods, there is no validity check and no fallback.
        /// </summary>
        public GUIStyle UnityStyle {
            get { return AliasedFont.UnityStyle; }
        }

		/// <summary>
		/// Same order as dtFont.setManager. The target subscription is not moved, and the target is
		/// looked up through the new manager from then on.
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
		
		// Serializer Functions.
		public virtual dtFontAliasData getFontAliasData() {
            return new dtFontAliasData() {
                _uid = UID,
                _aliasedFont = aliasedFont
            };
		}


        public bool isLocal() {
            return Manager == null;
        }

        // Event Handling
        public event FontDelegate OnAttributeChange;
        /// <summary>
        /// Re-raised with this alias as the sender, so a subscriber to an alias sees the alias and
        /// not the target.
        /// </summary>
        protected void onAliasChange(dtFontInterface font) {
            if (OnAttributeChange != null) {
                OnAttributeChange(this);
            }
        }
    }
}
