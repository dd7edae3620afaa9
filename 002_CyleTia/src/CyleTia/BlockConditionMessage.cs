/*
 * Named serializable payload handed to ShowNext listeners; subclasses add fields, and a bare
 * instance carries only its default name.
 */
using System.Xml.Serialization;
using Castle;

namespace CyleTia
{
    [XmlType("CyleTia.BlockConditionMessage")]
    public class BlockConditionMessage : Castle.Serialization.iSerializable, iNamedObject
    {
        public BlockConditionMessage()
        {

        }

        protected string name = "Block Condition Message";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
