/*
 * Holds a colon-separated window path that can be resolved into a cuiWindow and cached for typed
 * retrieval. It resolves either through a starting window's lookup or through a supplied resolver
 * delegate. Strings convert implicitly in both directions, and join appends segments in place.
 */
namespace Castle.Generics {
    using System;

    [System.Xml.Serialization.XmlTypeAttribute("Castle.Generics.WindowPath")]
    public class WindowPath : Castle.Serialization.iSerializable {
		/// <summary>
		/// Both resolve overloads set this even when the lookup returns null, whereas IsResolved
		/// tests window instead.
		/// </summary>
		private bool resolved = false;
		private cuiWindow window;
		private string _value;

		public const char DELIM = ':';
		public static char[] DelimList = new char[]{DELIM};

		public WindowPath() { _value = string.Empty; }
		public WindowPath(string value) {_value = value;}

		public static implicit operator string ( WindowPath d ) {
			return d.ToString();
        }

		public static implicit operator WindowPath ( string d ) {
			return new WindowPath(d);
        }

		public bool IsResolved {
			get {return this.window != null;}
		}

		public cuiWindow resolve( cuiWindow relativeToThisWindow ) {
			this.window = relativeToThisWindow.getWindowByPath(new WindowPath(str), false, false);
			resolved = true;
			return this.window;
		}
		public cuiWindow resolve( WindowPathResolverDel del ) {
			this.window = del(new WindowPath(str));
			resolved = true;
			return this.window;
		}

		[System.Xml.Serialization.XmlIgnore]
		public cuiWindow Window {
			get {return this.window;}
		}

		public T getWindow<T>() where T : cuiWindow {
			try {
				// The `is T` check is false for null, so a failed or absent lookup yields null.
				if(resolved && window is T) return (T)window;
			} catch (Exception e) { UnityEngine.Debug.LogException(e); }

			return null;
		}

		public string str {
			get {return this._value;}
			set {this._value = value;}
		}

        public override string ToString() {
			return str;
		}

		public string[] List {
			get { return this._value.Split(DelimList); }
        }

		/// <summary>
		/// Skips empty segments and adds DELIM only between non-empty parts, so "a" joined with ""
		/// and "b" becomes "a:b"; this instance is changed and returned.
		/// </summary>
		public WindowPath join(params string[] param) {
			for(int nIndex = 0; nIndex < param.Length; ++nIndex) {
				if(param[nIndex] != string.Empty) {
					if(_value != string.Empty) _value += DELIM;
					_value += param[nIndex];
				}
			} return this;
		}
    }
}
