/*
 * Provides a glossary as a tracked module reference whose entries are the module's iPages, exposed
 * under the name iEntries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;

namespace CyleTia.References
{
    [XmlType("CyleTia.References.Glossary")]
    public class Glossary : TrackedModuleModel, iReference
    {
        public Glossary()
        {}

        [XmlIgnore]
        public IList<iPage> iEntries
        {
            get { return iPages; }
        }
    }
}
