/*
 * Stores font and text entries by UID and keeps two-way links to other managers. A lazily created
 * static singleton sits at the centre, and every constructed manager is added to a static
 * allManagers list. Source files loaded from resources, paths or strings become dtSourceManager
 * instances built with the singleton passed in. Lookups check the manager's own dictionaries and
 * then linked managers, but several methods walk the singleton's links rather than this
 * instance's, so getDTManager must have run before they are used. Static helpers load and save
 * user texts as XML through the singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Castle {
    public class dtManager 
    {
        /// <summary>
        /// The singleton, created by getDTManager. The static methods and the lookups that read its
        /// links dereference it without a null check.
        /// </summary>
        protected static dtManager manager = null;
        /// <summary>
        /// Every constructed manager; destroy takes an entry out.
        /// </summary>
        protected static List<dtManager> allManagers = new List<dtManager>();
        
        /// <summary>
        /// Kept two-way by linkManager and unlinkManager.
        /// </summary>
        private List<dtManager> linkedManagers = new List<dtManager>();

        protected Dictionary<string, dtFontInterface> fontDict = new Dictionary<string, dtFontInterface>();
        protected Dictionary<string, dtTextInterface> textDict = new Dictionary<string, dtTextInterface>();

        protected string name = "NullName";

        public dtManager() {
            if (!allManagers.Contains(this)) {
                allManagers.Add(this);
            }
        }

        public dtManager(string name) {
            this.name = name;
            if (!allManagers.Contains(this)) {
                allManagers.Add(this);
            }
        }

        /// <summary>
        /// The field is assigned before autoload runs, so any call back into getDTManager during
        /// autoload returns this same instance instead of creating another.
        /// </summary>
        public static dtManager getDTManager() {
            if (manager == null) {
                manager = new dtManager("GeneralSingleton");
                dtAutoLoader.autoload();
            }
            return manager;
        }

        /// <summary>
        /// Uses the singleton field directly, so getDTManager must have been called first. A UID
        /// that already exists only has its RawValue overwritten by addText; the new text object is
        /// dropped.
        /// </summary>
        public static void LoadDTUserData(string path) {
            dtReader_CSharpXML reader = new dtReader_CSharpXML();
            if (reader.load(path) && reader.read()) {
                List<dtTextData> texts = reader.getTexts();
                foreach (dtTextData data in texts) {
                    manager.addText(dtText.makeText(data._uid, data._value, false));
                }
            }
        }

        /// <summary>
        /// Only the singleton's own texts are written, not those of linked managers. A missing
        /// folder is created first. Any exception while writing is caught and ignored, so a failed
        /// save gives no signal.
        /// </summary>
        public static void SaveDTUserData(string path) {
            if (path == string.Empty || path == null) {
                return;
            }

            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            try {
                dtWriter_CSharpXML writer = new dtWriter_CSharpXML();
		        
                List<dtTextInterface> textList = new List<dtTextInterface>();
			    textList.AddRange(manager.textDict.Values);
		        
                writer.addText(textList);

                writer.saveToPath(path);
            }
            catch (System.Exception) {

            }
        }

        /// <summary>
        /// Falls back to the UID both when no text exists and when the text's value is empty. For
        /// example, an entry "menu.title" with value "" yields "menu.title".
        /// </summary>
        public static string dtCheck(string uid) {
            string textValue = getDTManager().getTextValue(uid);
            if (textValue == string.Empty) {
                textValue = uid;
            }
            return textValue;
        }

        ~dtManager() {
            allManagers.Remove(this);
        }

        /// <summary>
        /// Texts and fonts are detached from copies of the dictionary values, because
        /// setManager(null) calls back into this manager (for fonts, removeFont) and would change a
        /// dictionary during enumeration.
        /// </summary>
        public void destroy() {
            bool removed = allManagers.Remove(this);
            unlinkAllManagers();
            List<dtTextInterface> tempTexts = new List<dtTextInterface>(textDict.Values); 
            foreach (var text in tempTexts) {
                text.setManager(null);
            }
            {
                List<dtFontInterface> tempFonts = new List<dtFontInterface>(fontDict.Values); 
                foreach (var font in tempFonts) {
                    font.setManager(null);
                }
                fontDict.Clear();
                textDict.Clear();
            }
        }

        /// <summary>
        /// Idempotent, and adds the link on both sides.
        /// </summary>
        public void linkManager(dtManager linkTo) {
            if (!linkTo.linkedManagers.Contains(this)) {
                linkTo.linkedManagers.Add(this);
            }
            if (!linkedManagers.Contains(linkTo)) {
                linkedManagers.Add(linkTo);
            }
        }

        /// <summary>
        /// Returns the first linked dtSourceManager whose isSourcePath accepts the path, or null.
        /// </summary>
        public dtSourceManager getLinkedManager(string pathToFile) {
            for (int i = 0; i < linkedManagers.Count; i++) {
                if (linkedManagers[i] is dtSourceManager) {
                    dtSourceManager linkedManager = (dtSourceManager)linkedManagers[i];
                    if (linkedManager.isSourcePath(pathToFile)) {
                        return linkedManager;
                    }
                }
            }
            return null;
        }

        public void unlinkManager(dtManager unlink) {
            linkedManagers.Remove(unlink);
            unlink.linkedManagers.Remove(this);
        }
        public void unlinkAllManagers() {
            // Iterates a copy because unlinkManager removes entries from this list.
            List<dtManager> tempManagers = new List<dtManager>(linkedManagers);
            foreach (var manager in tempManagers) {
                manager.unlinkManager(this);
            }
        }

        public bool linksTo(string pathToFile) {
            return (getLinkedManager(pathToFile) != null);
        }

        /// <summary>
        /// Checks this manager's own fonts, then the fonts held directly by each manager linked to
        /// the singleton (not to this instance), in link order; the first match wins.
        /// </summary>
        public dtFontInterface getFont(string uid) {
            if (hasFont(uid)) {
                return fontDict[uid];
            }
            else {
                for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                    if (manager.linkedManagers[managerIndex].hasFont(uid)) {
                        return manager.linkedManagers[managerIndex].getFont(uid);
                    }
                }
            }

            return null;
        }

        public dtTextInterface getText(string uid, bool createIfDNE=true) {
            // The singleton gives linked managers priority over its own entries, so a source
            // file's text shadows a user text with the same UID.
            if (this == getDTManager()) {
                // Check what we can link to first. If we have it, return it immediately
                for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                    if (manager.linkedManagers[managerIndex].hasText(uid)) {
                        return manager.linkedManagers[managerIndex].getText(uid);
                    }
                }
                // Check if we have it, return it next.
                if (textDict.ContainsKey(uid)) {
                    return textDict[uid];
                }
            }
            // Else, first check if we have it, then check asset mangers.
            else {
                // Any other manager checks its own entries first, then each linked manager's
                // dictionary, then what that link can reach through existsText.
                if (textDict.ContainsKey(uid)) {
                    return textDict[uid];
                }

                for (int managerIndex = 0; managerIndex < linkedManagers.Count; ++managerIndex) {
                    if (linkedManagers[managerIndex].hasText(uid)) {
                        return linkedManagers[managerIndex].textDict[uid];
                    }

                    if (linkedManagers[managerIndex].existsText(uid)) {
                        // The nested call passes false, so searching the link never creates an
                        // entry there.
                        dtTextInterface textReturn = linkedManagers[managerIndex].getText(uid, false);
                        if (textReturn != null) {
                            return textReturn;
                        }
                    }
                }
            }

            // If we have flagged to create a new text entry if we don't have that uid
            if (createIfDNE) {
                // Reached only when no search above found the UID. The new text is made for this
                // manager with an empty value.
                return dtText.makeText(this, uid, string.Empty, true);
            }

            return null;
        }

        public bool hasText(string uid) {
            if (textDict.ContainsKey(uid)) {
                return true;
            }
            return false;
        }
        public bool hasFont(string uid) {
            if (fontDict.ContainsKey(uid)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Searches wider than getText: its own entries, direct links, then every other registered
        /// manager not linked to it.
        /// </summary>
        public bool existsText(string uid) {
            if (textDict.ContainsKey(uid)) {
                return true;
            }

            for (int managerIndex = 0; managerIndex < linkedManagers.Count; ++managerIndex) {
                if (linkedManagers[managerIndex].hasText(uid)) {
                    return true;
                }
            }

            for (int managerIndex = 0; managerIndex < allManagers.Count; ++managerIndex) {
                if (allManagers[managerIndex] != this && 
                    !linkedManagers.Contains(allManagers[managerIndex]) &&
                    allManagers[managerIndex].hasText(uid)) {

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike existsText, this looks at the singleton's links, not this instance's, and not at
        /// allManagers.
        /// </summary>
        public bool existsFont(string uid) {
            if (fontDict.ContainsKey(uid)) {
                return true;
            }

            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                if (manager.linkedManagers[managerIndex].hasFont(uid)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No entry is created; a missing UID returns the UID itself.
        /// </summary>
        public string getTextValue(string uid) {
            var text = getText(uid, false);
            if (text != null) {
                return text.Value;
            }
            return uid;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the dictionary.
        /// </summary>
        public List<dtTextInterface> getTexts() {
            List<dtTextInterface> linkedTexts = new List<dtTextInterface>();
            linkedTexts.AddRange(textDict.Values);
            return linkedTexts;
        }
        public List<dtFontInterface> getFonts() {
            List<dtFontInterface> linkedFonts = new List<dtFontInterface>();
            linkedFonts.AddRange(fontDict.Values);
            return linkedFonts;
        }

        /// <summary>
        /// Own texts plus those of the singleton's links, with no merging; a UID held in two places
        /// appears twice.
        /// </summary>
        public List<dtTextInterface> getAllText() {
            List<dtTextInterface> allText = new List<dtTextInterface>();

            allText.AddRange(textDict.Values);
            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
				allText.AddRange(manager.linkedManagers[managerIndex].textDict.Values);
            }

            return allText;
        }
        public List<dtFontInterface> getAllFont() {
            List<dtFontInterface> allFont = new List<dtFontInterface>();

            allFont.AddRange(fontDict.Values);
            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
				allFont.AddRange(manager.linkedManagers[managerIndex].fontDict.Values);
            }

            return allFont;
        }

        /// <summary>
        /// Fonts with an empty UID are ignored. A second font with the same UID replaces the first.
        /// </summary>
        public void addFont(dtFontInterface font) {
            if (font.getUID() != string.Empty) {
                fontDict[font.getUID()] = font;
            }
        }
        /// <summary>
        /// The first registration of a UID takes ownership through setManager. A duplicate UID
        /// keeps the existing object and only copies RawValue into it. For example, adding a second
        /// "greet" with "Hi" changes the stored "greet" to "Hi", and the passed object is not
        /// stored.
        /// </summary>
        public void addText(dtTextInterface text) {
            if (text.getUID() != string.Empty) {
                if (!textDict.ContainsKey(text.getUID())) {
                    if (text.Manager != this) {
                        text.setManager(this);
                    }
                    textDict[text.getUID()] = text;
                }
                else {
                    textDict[text.getUID()].RawValue = text.RawValue;
                }
            }
        }
        public void removeFont(dtFontInterface font) {
            fontDict.Remove(font.getUID());
        }
        public void removeText(dtTextInterface text) {
            // The text's manager is cleared only when this manager owns it.
            if (text.Manager == this) {
                text.setManager(null);
            }
            if (text.getUID() != string.Empty) {
                textDict.Remove(text.getUID());
            }
        }

        /// <summary>
        /// Deletes the old font entry in the local font dict and adds a new entry
        /// </summary>
        public void changeFontUID(dtFontInterface font, string newUID) {
            // Skipped when any font resolves under newUID, including through the singleton's
            // links. The cast requires a dtFont, so an alias throws InvalidCastException. The
            // order remove, rename, add is needed because the dictionary is keyed by UID.
            if (getFont(newUID) == null) {
                removeFont(font);
                ((dtFont)font).setUID(newUID);
                addFont(font);
            }
        }

        /// <summary>
        /// Deletes the old text entry in the local text dict and adds a new entry
        /// </summary>
        public static void changeTextUID(dtTextInterface text, string newUID) {
            // Works on the text's own manager and checks only that manager's dictionary for a
            // clash. A text with no manager is left unchanged.
            var t = text.Manager;

            if (t == null) {
                return;
            }

            if (!t.hasText(newUID)) {
                t.removeText(text);
                ((dtText)text).setUID(newUID);
                t.addText(text);
            }
        }

        /// <summary>
        /// Loads source from a resource file (always an .xml)
        /// </summary>
        /// <param name="path">Path from the 'Resouces' folder to the file (e.g. Languages/en-US/LanguageFile.xml is just Languages/en-US/LanguageFile)</param>
        public static bool loadSourceFromResource(string path) {
            // A path that is not yet loaded by any manager gets a new source manager. Otherwise
            // the matching source linked to the singleton is reloaded. The method returns false
            // when the path belongs to a source that is not linked to the singleton.
            if (!AllManagersContainSourceManager(path)) {
                dtReaderInterface reader = new dtReader_CSharpXML();
                bool success = reader.loadFromResource(path);

                if (success) {
                    new dtSourceManager(reader, getDTManager());
                    return true;
                }

                return false;
            }
            else {
                dtManager retManager = null;

                for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                    retManager = manager.linkedManagers[managerIndex];
                    if (retManager is dtSourceManager && 
                        ((dtSourceManager)(retManager)).isSourcePath(path)) {

                        ((dtSourceManager)(retManager)).Reload();
                        return true;
                    }       
                }

                return false;
            }
        }

        /// <summary>
        /// Loads source from a direct path (has nothing to do with unitys asset system)
        /// </summary>
        /// <param name="path">Absolute path to the source file you want to load.</param>
        public static bool loadSourceFromPath(string path) {
            if (!AllManagersContainSourceManager(path)) {
                dtReaderInterface reader = new dtReader_CSharpXML();
                bool success = reader.loadFromPath(path);

                if (success) {
                    new dtSourceManager(reader, getDTManager());
                    return true;
                }

                return false;
            }
            else {
                dtManager retManager = null;

                for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                    retManager = manager.linkedManagers[managerIndex];
                    if (retManager is dtSourceManager && ((dtSourceManager)(retManager)).isSourcePath(path)) {
                        ((dtSourceManager)(retManager)).Reload();
                        return true;
                    }       
                }

                return false;
            }
        }

        /// <summary>
        /// Loads source from a string value
        /// </summary>
        /// <param name="text">String containing the serialized values</param>
        public static bool loadSourceFromValue(string text) {
            // There is no duplicate check, and the loadValue result is not checked. Every call
            // creates a new source manager and returns true.
            dtReaderInterface reader = new dtReader_CSharpXML();
            reader.loadValue(text);

            new dtSourceManager(reader, getDTManager());

            return true;
        }

        public void clearAll() {
            clearText();
            clearFont();
        }
        /// <summary>
        /// This manager's texts are detached and removed. The singleton's links only have their
        /// dictionaries emptied, so their texts keep their manager reference.
        /// </summary>
        public void clearText() {
            clearThisText();
            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                manager.linkedManagers[managerIndex].textDict.Clear();
            }
        }
        public void clearThisText() {
            // The keys are copied to an array because setManager(null) may remove entries from the
            // dictionary.
            string[] rm = textDict.Keys.Select(x => x.ToString()).ToArray();
            for (int i = 0; i < rm.Length; ++i) {
                textDict[rm[i]].setManager(null);
            }
            textDict.Clear();
        }

        public void clearFont() {
            clearThisFont();
            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                manager.linkedManagers[managerIndex].fontDict.Clear();
            }
        }

        public void clearThisFont() {
            string[] rm = fontDict.Keys.Select(x => x.ToString()).ToArray();
            for (int i = 0; i < rm.Length; ++i) {
                removeFont(fontDict[rm[i]]);
            }
            fontDict.Clear();
        }

        public string getAllUID() {
            string allUID = string.Empty;
            foreach (dtTextInterface text in textDict.Values) {
                allUID += text.getUID() + "\n";
            }

            return allUID;
        }

        public List<dtTextData> getTextData() {
            List<dtTextData> texts = new List<dtTextData>();

            foreach (dtTextInterface text in textDict.Values) {
                // The cast requires each stored text to be a dtText.
                texts.Add(((dtText)text).getTextData());
            }

            return texts;
        }

        public List<dtTextData> getAllTextData() {
            List<dtTextData> texts = getTextData();
            List<dtTextInterface> tempList = null;

            for (int managerIndex = 0; managerIndex < manager.linkedManagers.Count; ++managerIndex) {
                tempList = new List<dtTextInterface>(manager.linkedManagers[managerIndex].textDict.Values);
                for (int i = 0; i < tempList.Count; ++i) {
                    texts.Add(((dtText)tempList[i]).getTextData());
                }
            }

            return texts;
        }

        /// <summary>
        /// Only dtFont entries are kept; aliases go to getFontAliasData.
        /// </summary>
        public List<dtFontData> getFontData() {
            List<dtFontData> fonts = new List<dtFontData>();

            foreach (var font in fontDict.Values) {
                if (font is dtFont) {
                    fonts.Add(((dtFont)font).getFontData());
                }
            }

            return fonts;
        }

        public List<dtFontData> getAllFontData() {
            List<dtFontData> fonts = getFontData();

            // Here the loop variable hides the static field, so this instance's own links are
            // used, unlike getAllTextData, which reads the singleton's links.
            foreach (var manager in linkedManagers) {
                foreach (var font in manager.fontDict.Values) {
                    if (font is dtFont) {
                        fonts.Add(((dtFont)font).getFontData());
                    }
                }
            }

            return fonts;
        }

        public List<dtFontAliasData> getFontAliasData() {
            List<dtFontAliasData> fonts = new List<dtFontAliasData>();

            foreach (var font in fontDict.Values) {
                if (font is dtFontAlias) {
                    fonts.Add(((dtFontAlias)font).getFontAliasData());
                }
            }

            return fonts;
        }

        public List<dtFontAliasData> getAllFontAliasData() {
            List<dtFontAliasData> fonts = getFontAliasData();

            foreach (var manager in linkedManagers) {
                foreach (var font in manager.fontDict.Values) {
                    if (font is dtFontAlias) {
                        fonts.Add(((dtFontAlias)font).getFontAliasData());
                    }
                }
            }

            return fonts;
        }

        public virtual string Name {
            get { return name; }
        }

        public static List<dtManager> AllManagers {
            get { return allManagers; }
        }

        /// <summary>
        /// Searches every registered manager, not only those linked to the singleton.
        /// </summary>
        public static bool AllManagersContainSourceManager(string path) {
            foreach (var managed in AllManagers) {
                if (managed is dtSourceManager && 
                    ((dtSourceManager)managed).isSourcePath(path)) {
                    return true;
                }
            }
            return false;
        }
    }
}
