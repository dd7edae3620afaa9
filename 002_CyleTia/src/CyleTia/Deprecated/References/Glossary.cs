/*
 * Holds a glossary reference whose init registers a link text for each entry of its first section.
 * tryGetPageByUID runs init and then looks the page up as a unit. Assigning Sections replaces the
 * list and re-registers each section through clear and add.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;

namespace CyleTia.Deprecated.References
{
    /// <summary>
    /// This uses the same XML type name as CyleTia.References.Glossary, so the two types clash if
    /// both reach one serializer.
    /// </summary>
    [XmlType("CyleTia.References.Glossary")]
    public class Glossary : CyleTia.References.Reference, CyleTia.References.iReference
    {
        public Glossary()
        {}

        /// <summary>
        /// If base.init returns false and there are sections, it builds the links and returns
        /// false; in every other case it returns true.
        /// </summary>
        public override bool init()
        {
            if (!base.init())
            {
                dtManager linkTexts = new dtManager();
                // The new manager is linked to the one returned by dtManager.getDTManager before
                // texts are added to it.
                linkTexts.linkManager(dtManager.getDTManager());

                if (sections != null && sections.Count > 0)
                {
                    // Only the entries of the first section get link texts.
                    for (int i = 0; i < sections[0].Entries.Count; i++)
                    {
                        var entry = sections[0].Entries[i];
                        string link = "<color val=\"#ff9600\"><a val=\"glossary://" + entry.ReferenceID + "\">" + entry.Name + "</a></color>";
                        linkTexts.addText(dtText.makeText("GlossaryLink." + entry.ReferenceID, link, false));
                    }
                    return false;
                }
            }
            return true;
        }

        [XmlArray("Sections")]
        [XmlArrayItem("Section", Type = typeof(CyleTia.References.Section))]
        public override List<CyleTia.References.Section> Sections
        {
            get { return sections; }
            set
            {
                sections = value;
                clear();
                foreach (CyleTia.References.Section s in sections)
                {
                    add(s);
                }
            }
        }

        public bool tryGetPageByUID(string uid, out iPage page)
        {
            // init runs on every lookup, so the link texts are registered again whenever its base
            // reports false.
            init();
            page = null;

            iUnitModel unit = null;
            if (tryGetUnit(uid, out unit))
            {
                // A unit that is not an iPage makes this cast throw; success means a unit was
                // found and it is non-null.
                page = (iPage)unit;
            }

            return page != null;
        }
    }
}
