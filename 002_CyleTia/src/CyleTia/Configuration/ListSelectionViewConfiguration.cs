/*
 * Serializable settings for the list selection view: the view and button layout paths, and the
 * length past which item names are cut. XmlSerializer needs the parameterless constructor, which
 * fills in the standard shared-asset layouts.
 */
using System.Xml.Serialization;

namespace CyleTia.Configuration
{
    [XmlType("CyleTia.Configuration.ListSelectionViewConfiguration")]
    public class ListSelectionViewConfiguration : ProjectConfiguration
    {
        public string ButtonXMLPath;
        public string ViewXMLPath;
        /// <summary>
        /// ListSelectionView cuts longer names to this value minus two characters and then adds
        /// dots.
        /// </summary>
        public int TruncuateNamesLongerThan = 45;

        public ListSelectionViewConfiguration()
            : base("ListSelectionViewConfiguration")
        {
            ButtonXMLPath = "BookEditor_SharedAssets/Resources/StandardLayouts/SelectionButton.xml";
            ViewXMLPath = "BookEditor_SharedAssets/Resources/StandardLayouts/SelectionView.xml";
        }

        public ListSelectionViewConfiguration(string buttonXMLPath, string viewXMLPath)
            : base("ListSelectionViewConfiguration")
        {
            ButtonXMLPath = buttonXMLPath;
            ViewXMLPath = viewXMLPath;
        }
    }
}
