/*
 * Stores named colour pairs as strings; PrimaryColor and SecondaryColor convert them to Color32
 * through dtFactory.makeColor32 on every read. Colors is null until it is assigned.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Castle;

namespace CyleTia
{
    public class ColorScheme : Castle.Serialization.iSerializable
    {
        [XmlArray("Colors")]
        [XmlArrayItem("ColorSet")]
        public List<ColorSet> Colors;
        
        public class ColorSet
        {
            /// <summary>
            /// The strings are the serialized form; the Color32 properties below are derived from
            /// them and are not saved.
            /// </summary>
            public string name = string.Empty;
            public string primary_color = string.Empty;
            public string secondary_color = string.Empty;

            [XmlIgnore]
            public UnityEngine.Color32 PrimaryColor
            {
                get
                {
                    return dtFactory.makeColor32(primary_color);
                }
            }

            [XmlIgnore]
            public UnityEngine.Color32 SecondaryColor
            {
                get
                {
                    return dtFactory.makeColor32(secondary_color);
                }
            }

        }

    }

 
}
