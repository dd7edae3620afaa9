using UnityEngine;
using System;

namespace Castle
{
	/// <summary>
	/// Text that aliases another text
	/// </summary>
	public class dtTextAlias : dtText, iGloballyUniqueID, Castle.Serialization.iSerializable
	{
		private		dtTextInterface	aliasedText;
		private		string			_AliasedTextUID	= string.Empty;
		private		string			tempRawValue 	= string.Empty;
		
		/// <summary>
		/// Default C'tor for dtText_Alias, must add alias when ready
		/// </summary>
		public dtTextAlias() : base(dtManager.getDTManager(), string.Empty)
		{
			this.generateGUID();
		}
		
		/// <summary>
		/// C'tor for dtText_Alias, with default manager and will add alias
		/// </summary>
		/// <param name='aliasedTextUID'> String reference to aliased text</param>
		public dtTextAlias(string aliasedTextUID) : base(dtManager.getDTManager(), string.Empty)
		{
			this.generateGUID();
			this.AliasedTextUID = aliasedTextUID;
		}
		
		/// <summary>
		/// Generate a dtText_Alias for the given manager and uid.
		/// </summary>
		/// <param name='manager'> The dtManager for the text_alias.</param>
		/// <param name='uid'> String UID reference for this instance</param>
		protected dtTextAlias(dtManager manager, string uid):base(manager, uid)
		{
		}
		
		/// <summary>
		/// Provides a means of accessing the uid for this text_alias
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override string UID {
			get { return base.UID; }
			set { base.UID = value;
			}
		}
		
		/// <summary>
		/// Generates new string uid for this reference
		/// </summary>
		public void generateGUID()
		{
			this.UID = System.Guid.NewGuid().ToString();
		}
		
		/// <summary>
		/// Generate a new text_alias with supplied information
		/// </summary>
		/// <param name="manager">A available instance of dtManager</param>
		/// <param name="uid">The text_alias uid</param>
		/// <param name="aliasedText">A reference to a available text resource</param>
		/// <returns></returns>
		public static dtTextAlias makeTextAlias(dtManager manager, string uid, dtTextInterface aliasedText)
		{
			var result = new dtTextAlias(manager,uid);
			result.setAlias(aliasedText);
			return result;
		}
		
		/// <summary>
		/// Get/Set the aliased text's uid, setting will re-find the aliased text reference
		/// </summary>
		public string AliasedTextUID { get{return this._AliasedTextUID;} set{ this.setAlias( value ); } }
		
		/// <summary>
		/// Get/Set the raw value of the aliased text. A reference must first be supplied before 
		/// this can be set.  Without a reference the temp value is returned.
		/// </summary>
		public override string RawValue {
			get {
				// With no target text, the stored temp value is returned. That value is only ever
				// set while a target exists, so it holds the last value written through this
				// alias.
				return this.aliasedText == null ? this.tempRawValue : this.aliasedText.RawValue;
			}
			set {
				// Without a target, values that are set are discarded.
				if(this.aliasedText != null )
				{
					this.tempRawValue = value;
					this.aliasedText.RawValue = value;
				}
			}
		}
		
		/// <summary>
		/// Private method that finds a supplied aliased text by uid. Must have a dtManaged available, otherwise no aliased text will be available
		/// </summary>
		/// <param name="aliasedTextUID">Text UID of the aliased text</param>
		private void setAlias(string aliasedTextUID)
		{
			// The uid is stored even when no manager is present or the lookup fails. In that case
			// aliasedText keeps its previous target, or stays null if it had none.
			this._AliasedTextUID = aliasedTextUID;
			if( this.manager != null) {
				this.aliasedText = this.manager.getText( this._AliasedTextUID, true );
			}
		}
		
		/// <summary>
		/// Takes in a alias text
		/// </summary>
		/// <param name="text">A text refernce to use as for this aliased text</param>
		private void setAlias(dtTextInterface text)
		{
			// Also updates _AliasedTextUID so that AliasedTextUID matches the text that was
			// supplied.
			this.aliasedText = text;
			this._AliasedTextUID = text == null ? string.Empty : text.getUID();
		}
		
		public static string makeAlias( dtTextInterface text )
		{
			// An alias reference is the target uid with "$" in front, for example "$intro" for the
			// uid "intro".
			return "$"+text.getUID();
		}
		
		public static string makeAlias(string uid)
		{
			return "$"+uid;
		}
	}// class dt_text_alias
}// namespace castle
