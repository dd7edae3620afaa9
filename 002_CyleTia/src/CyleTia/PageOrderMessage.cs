/*
 * Provides a block-condition message that carries a target page path, an index and optional popup
 * alert text.
 */
using System.Xml.Serialization;
using Castle.Generics;

namespace CyleTia
{
    [XmlType("CyleTia.PageOrderMessage")]
    public class PageOrderMessage : BlockConditionMessage
    {
        public bool ShowPopupAlert = false;
        public string PopupAlertMessage = "Click to continue.";

        public PageOrderMessage()
        {
            this.Name = "Page Order Message";
        }

        /// <summary>
        /// This defaults to 0 when it is not set in the data.
        /// </summary>
        public int MoveToIndex;
        public ObjectPath PagePath = new ObjectPath(); 
    }
}
