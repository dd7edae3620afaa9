/*
 * Defines reference modules as sections of entries: Entry is a page type, Section is a container
 * that keeps its entry list and its container contents in step, and Reference is an abstract
 * module model that exposes its sections as containers and its entries as pages. The container
 * view reads the protected sections field, while the page views read the abstract Sections
 * property, which derived classes supply.
 */
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Castle;

using System.Xml.Serialization;

namespace CyleTia.References
{
    [XmlTypeAttribute("CyleTia.References.Entry")]
    public class Entry : Page
    {
        public Entry() { }
        public Entry(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText) { }

        /// <summary>
        /// Entries are started with an empty body, so starting one has no effect beyond the call
        /// itself.
        /// </summary>
        public override void start() { }
    }

    [XmlTypeAttribute("CyleTia.References.Section")]
    public class Section : ContainerModel
    {
        public Section() { }

        protected List<Entry> _entries = new List<Entry>();

        [XmlArray("Entries")]
        [XmlArrayItem("Entry", typeof(Entry))]
        public virtual List<Entry> Entries
        {
            get
            {
                return _entries;
            }

            set
            {
                // The setter stores the new list and then rebuilds the container's own contents
                // with clear and add, one entry at a time in list order; a null list would throw
                // in the foreach after it was stored.
                _entries = value;

                {
                    clear();
                    
                    foreach (Entry entry in _entries)
                    {
                        add(entry);
                    }
                }
            }
        }

        [XmlIgnoreAttribute()]
        public override System.Collections.Generic.IList<iUnitModel> Units
        {
            get
            {
                // Each read builds a fresh read-only copy, so entries added to the section later
                // do not appear in a copy already handed out.
                return _entries.Cast<iUnitModel>().ToList().AsReadOnly();
            }
        }
    }

    public abstract class Reference : ModuleModel, iReference
    {
        protected List<Section> sections = new List<Section>();
        protected Reference() { }

        public abstract List<Section> Sections { get; set; }

        [XmlIgnoreAttribute()]
        public override System.Collections.Generic.IList<ContainerModel> Containers
        {
            get
            {
                // Built from the protected sections field rather than the Sections property, and
                // copied again on every read.
                return sections.Cast<ContainerModel>().ToList().AsReadOnly();
            }
        }

        [XmlIgnoreAttribute()]
        public IList<iPage> iPagesAll { get { return iEntries; } }

        /// <summary>
        /// GUIGuide uses this property to get the list of all pages.
        /// </summary>
        [XmlIgnoreAttribute()]
        public IList<iPage> iPages { get { return iEntries; } }

        [XmlIgnoreAttribute()]
        public IList<iPage> iEntries
        {
            get
            {
                // Only the first section's entries are returned, so entries in later sections
                // never appear in iPages or iPagesAll; with no sections, a new empty list is
                // returned.
                if (Sections.Count > 0)
                {
                    return Sections[0].Entries.Cast<iPage>().ToList();
                }
                else
                {
                    return new List<iPage>();
                }
            }
        }
    }
}
