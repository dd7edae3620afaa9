/*
 * Base object that holds a tag list, created on first access to Tags and skipped by XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiObject
	{
		protected cuiObject()
		{
		}

        private List<String> tags;
        [XmlIgnore]
        public List<String> Tags
        {
            get
            {
                if (null == tags)
                    tags = new List<String>();

                return tags;
            }
        }
	}
}
