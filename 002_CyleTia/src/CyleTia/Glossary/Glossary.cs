/*
 * Provides a subclass of the deprecated glossary under its own XML type name, with no added
 * behaviour.
 */
using System.Xml.Serialization;

using CyleTia.References;

using UnityEngine;
using Castle;

namespace CyleTia.Glossary
{
    [XmlType("CyleTia.Glossary.Glossary")]
    public class Glossary : CyleTia.Deprecated.References.Glossary
    {
        public Glossary()
        {}
    }
}
