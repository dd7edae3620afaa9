using UnityEngine;
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// Dynamic-text manager whose contents come from a single source file. It can reload that file
	/// and save back to it.
	/// </summary>
	public class dtSourceManager : dtManager
	{
		protected dtReaderInterface dtReader;
		private string path = string.Empty;
		
		/**
		 *	@brief Instantiate source manager as a reader from dtReader interface.  Will read from source after instantiate, and link to main manager.
		 *	@param _dtReader dtReader construct to load source inside of manager
		 */
		public dtSourceManager(dtReaderInterface _dtReader, dtManager man) : base(_dtReader.Path)
		{
			linkManager(man);
			readSourceFile(_dtReader);
			name = _dtReader.Path;
			path = _dtReader.Path;
		}
		
		/**
		 *	@brief Instantiate source manager as a reader from dtReader interface.  Will read from source after instantiation.  DOES NOT attach to main manager.
		 *	@param _dtReader dtReader construct to load source inside of manager
		 */
		public dtSourceManager(dtReaderInterface _dtReader) : base(_dtReader.Path)
		{
			readSourceFile(_dtReader);
			name = _dtReader.Path;
			path = _dtReader.Path;
		}
		
		/**
		 *	@brief Instantiate and link to singleton manager.
		 *	@param resourcePath file to open
		 */
		public dtSourceManager(string resourcePath) : base(resourcePath)
		{
			// When resourcePath is null, no reader is created and nothing is linked. dtReader
			// stays null, so Save does nothing and Reload throws.
			if(resourcePath != null)
			{
				dtReader_CSharpXML src = new dtReader_CSharpXML();
				src.load(resourcePath);
				
				linkManager(dtManager.getDTManager());
				readSourceFile(src);
				name = src.Path;
				path = resourcePath;
			}
		}
		
		/**
		 *	@brief Get name of manager, using file path if 'NullName'
		 */
		public override string Name {
			get {
				if(name == "NullName"){
					return name+" : "+path;
				}else{
					return name;
				}
			}
		}
		
		/**
		 *	@brief Will read information from source file and add data do manager
		 *	@param _dtReader pointer to module that reads a source file
		 */
		public void readSourceFile(dtReaderInterface _dtReader)
		{
			name = _dtReader.Path;
			path = _dtReader.Path;
			_dtReader.read();
			List<dtFontData>			fonts = _dtReader.getFonts();
			List<dtFontAliasData>		fontAlia = _dtReader.getFontAliases();
			List<dtTextData>			texts = _dtReader.getTexts();
			
			// Fonts are built first and aliases after them, so an alias can refer to a font loaded
			// from the same file. Texts come last.
			for(int x=0; x<fonts.Count; x++){
				dtFactory.makeFont(this, fonts[x]);
			}
			
			for(int x=0; x<fontAlia.Count; x++){
				dtFactory.makeFontAlias(this, fontAlia[x]);
			}
			
			for(int x=0; x<texts.Count; x++){
				dtFactory.makeText(this, texts[x]);
			}
			
			dtReader = _dtReader;
		}
		
		/**
		 *	@brief Check if 'path' is same as file path in dtReader.
		 *	@param path to compare against
		 *	@return True if path is same as file in manager, false otherwise.
		 */
		public bool isSourcePath(string path)
		{
			if(path == null || path == string.Empty)
				return false;
			
			// A match on either the full disk path or the resource path counts as the same file.
			// This covers readers loaded in the editor, which hold full paths, as well as those
			// loaded in play mode.
			return dtReader == null ? false : dtReader.Path == Castle.Utilities.UnityPaths.makeFullPathFromResource(path) ?
				true : Castle.Utilities.UnityPaths.getResourcePathFrom(path) == Castle.Utilities.UnityPaths.getResourcePathFrom(dtReader.Path);
		}
		
		/**
		 *	@brief Write data to source file.  Exceptions while saving are logged.
		 */
		public void Save() {
			
		  if(dtReader != null) {
          
          	try {
	              dtWriter_CSharpXML _dtWriter = new dtWriter_CSharpXML();
	              _dtWriter.addText(this.getTextData());
	              _dtWriter.addFontAlias(this.getFontAliasData());
	              // The writer always emits texts first, then fonts, then aliases, whatever order
	              // they are added in here.
	              _dtWriter.addFont(this.getFontData());
	              _dtWriter.saveToPath(dtReader.Path);
          	} catch (System.Exception ex) {
              	Debug.LogException(ex);
          	}
          }
		}
		
		public void Reload() {
          
			if(this.dtReader.refresh()) {
				// The manager's own texts and fonts are cleared before the data is read again, so
				// entries are not duplicated. If refresh fails the current data is kept and an
				// exception is thrown.
				this.clearThisText();
				this.clearThisFont();
				readSourceFile(this.dtReader);
			}
			else {
				throw new System.Exception(string.Format("dtSourceManager.Reload failed to refresh dtReader. File: [{0}] ", this.dtReader.Path));
			}
		}
		
		public dtReaderInterface DtReader { get { return this.dtReader; } }
	}
}
