/*
 * Holds pages in a List<Page> serialized as a Pages element of Page items. Assigning the whole
 * list clears the base ContainerModel and re-adds every page, while items appended through the
 * getter's list bypass add(). Units returns a read-only copy typed as iUnitModel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Xml.Serialization;

namespace CyleTia
{
    /// <summary>
    /// Serialized under the XML type name "CyleTia.PageContainer"; pages appear as Page elements
    /// inside a Pages element.
    /// </summary>
    [XmlType("CyleTia.PageContainer")]
    public class PageContainer : ContainerModel
    {
        private List<Page> pages = new List<Page>();

        public PageContainer()
        {

        }


        [XmlArray("Pages")]
        [XmlArrayItem("Page", typeof(Page))]
        public List<Page> Pages
        {
            get
            {
                return this.pages;
            }
            set
            {
                this.pages = value;
                this.clear();
                foreach (Page p in this.pages)
                {
                    this.add(p);
                }
            }
        }

        [XmlIgnore]
        public override IList<iUnitModel> Units
        {
            get
            {
                var pageList = pages.Cast<iUnitModel>();
                // ToList copies the pages, so the result does not follow later changes, and
                // AsReadOnly makes writes through it throw NotSupportedException.
                return pageList.ToList().AsReadOnly();
            }
        }        
    }
}
