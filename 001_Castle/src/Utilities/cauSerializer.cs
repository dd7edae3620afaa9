using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Reflection;
using Castle.Serialization;
using System.IO;
using System.Xml.Serialization;
using Castle.Generics;
using Castle.Utilities;
using UnityEngine;

namespace Castle.Utilities
{
    /// <summary>
    /// Static helpers that turn objects into XML and back, through nodes, strings, files or bundled
    /// resources. Serializers are cached per type and always built with every known iSerializable
    /// class as extra types.
    /// </summary>
    public static class cauSerializer
    {
       
        /// <summary>
        /// deserialize cache of XMLWriters, because constructing them is by far to slow for wide-range useage
        /// </summary>
        private static Dictionary<Type, XmlSerializer> XmlSerializerCache = new Dictionary<Type, XmlSerializer>();

        /// <summary>
        /// Filled on first read of KnownTypesArray and never rebuilt, so assemblies loaded after
        /// that are not included.
        /// </summary>
        private static Type[] _KnownTypesArray = null;

        /// <summary>
        /// Enumerators the known types in the various assemblies 
        /// </summary>
        public static Type[] KnownTypesArray
        {
            get
            {
                // The scan below walks every type of every loaded assembly, which is why the
                // result is kept.
                if (_KnownTypesArray==null)
                {
                    List<Type> knownType = new List<Type>();
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    for (int i = 0; i < assemblies.Length; i++)
                    {
                        Assembly a = assemblies[i];
                        // GetTypes can throw for an assembly whose types do not all load; that
                        // assembly is logged and skipped so the rest still count.
                        try
                        {
                            Type[] types = a.GetTypes();
                            for (int j = 0; j < types.Length; j++)
                            {
                                Type t = types[j];
                                if (typeof(iSerializable).IsAssignableFrom(t))
                                {
                                    // Interfaces and structs that match iSerializable are left
                                    // out; only classes go into the list.
                                    if (t.IsClass)
                                        knownType.Add(t);
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    _KnownTypesArray = knownType.ToArray();
                }
                return _KnownTypesArray;
            }
        }

        /// <summary>
        /// This converts the nodeName of a node and returns that node as a clone not affecting the original
        /// </summary>
        /// <param name="start">start.</param>
        /// <param name="returnNodeName">Return node name.</param>
        public static XmlNode convertNodeName(XmlNode start, string returnNodeName)
        {
            // The node is imported into a fresh document, so the original node and its document
            // are never changed.
            XmlDocument retDoc = new XmlDocument();
            XmlElement retStart = retDoc.CreateElement(returnNodeName);
            start = retDoc.ImportNode(start, true);

            // Children are moved one at a time from index 0 because removing a node shifts the
            // rest down; the count reaches zero when all have moved.
            while (start.ChildNodes.Count>0)
            {
                XmlNode child = start.ChildNodes[0];
                start.RemoveChild(child);
                retStart.AppendChild(child);
            }

            // Attributes move the same way, so the new element keeps every attribute under the new
            // name.
            while (start.Attributes.Count>0)
            {
                XmlAttribute att = start.Attributes[0];
                start.Attributes.Remove(att);
                retStart.Attributes.Append(att);
            }

            // The returned element belongs to retDoc but is not appended to it, so its
            // OwnerDocument has no root.
            return retStart;
        }

        

        /// <summary>
        /// Building an XmlSerializer is slow, so one is made per type and kept for the life of the
        /// process. The shared dictionary has no lock.
        /// </summary>
        private static XmlSerializer getXMLWriter(Type t)
        {
            if (!XmlSerializerCache.ContainsKey(t))
                XmlSerializerCache[t] = new XmlSerializer(t,KnownTypesArray);

            return XmlSerializerCache[t];
        }

        /**
         * Serializes an object.
         */
        public static XmlNode serialize(object obj, Type t, List<Type> knownTypes = null)
        {
            XmlDocument doc = new XmlDocument();
            return serialize(doc, obj, t, knownTypes);
        }

        /// <summary>
        /// Writes obj into doc and returns the document's first child. If doc already has children,
        /// that first child is an earlier node, not the one just written. The knownTypes argument
        /// is not used; the cached serializer's types apply.
        /// </summary>
        public static XmlNode serialize(XmlDocument doc, object obj, Type t, List<Type> knownTypes = null)
        {
            XmlSerializer s = getXMLWriter(t);
            
            XmlWriter writer = doc.CreateNavigator().AppendChild();
            s.Serialize(writer, obj);
            writer.Flush();
            writer.Close();
            return doc.ChildNodes[0];
        }

        /**
         * Serializes an object.
         */
        public static XmlNode serialize<T>(XmlDocument doc, T obj, List<Type> knownTypes = null)
        {
            // Dated objects get their timestamp set before writing, so the saved XML holds the
            // time of this save in local time and current-culture format.
            if (obj is iSerializableDated)
            {
                var ser = (iSerializableDated)obj;
                var t = DateTime.Now;
                ser.LastSerializationDateTime = t.ToString();
            }

            XmlSerializer s = getXMLWriter(typeof(T));

            XmlWriter writer = doc.CreateNavigator().AppendChild();
            s.Serialize(writer, obj);
            writer.Flush();
            writer.Close();

            return doc.ChildNodes[0];
        }



        /// <summary>
        /// Serializes the particular object and returns as xml node
        /// </summary>
        /// <returns>The serialize.</returns>
        /// <param name="obj">Object to seriaize.</param>
        /// <param name="knownTypes">List of known serializable objects.</param>
        /// <typeparam name="T">The serialized object type.</typeparam>
        public static XmlNode serialize<T>(T obj, List<Type> knownTypes = null)
        {
            XmlDocument doc = new XmlDocument();
            return serialize<T>(doc, obj, knownTypes);
        }

        /// <summary>
        /// Deserialize the specified type and node and optionally takes a list of known types
        /// </summary>
        /// <param name="type">Type for the deserialized to attempt to be casted to.</param>
        /// <param name="node">The XML node represending the serialized object.</param>
        /// <param name="knownTypes">A list of types the object can be deserialized to</param>
        public static object deserialize(Type type, XmlNode node, List<Type> knownTypes = null)
        {
            object retObj = null;
            
            XmlSerializer s = getXMLWriter(type);

            XmlReader reader = new XmlNodeReader(node);

            // A node whose root does not match the serializer is still tried below so the
            // exception text gets logged; the mismatch is logged as well.
            if (s.CanDeserialize(reader))
            {
                retObj = s.Deserialize(reader);
            }
            else
            {
                try
                {
                    retObj = s.Deserialize(reader);
                }
                catch (Exception e)
                {
                    // InnerException is read without a null check, so an exception that has none
                    // throws here instead of logging.
                    Debug.LogError("attempting to deserialize to type: " + type + " exception: " + e.InnerException.Message);
                }
                Debug.LogError("cannot deserialize: " + node.OuterXml);
            }

            // init runs only when the requested type implements iSerializableInitialize and an
            // object came back.
            if (retObj != null && typeof(iSerializableInitialize).IsAssignableFrom(type))
                ((iSerializableInitialize)retObj).init();

            return retObj;
        }

        /// <summary>
        /// Deserialize the xml node represending a serialized object to the generic type passed.
        /// </summary>
        /// <returns>Type deserialized object.</returns>
        /// <param name="node">Node.</param>
        /// <param name="knownTypes">A list of known types that can be desierlized to T</param>
        /// <typeparam name="T">The 1st type generic parameter.</typeparam>
        public static T deserialize<T>(XmlNode node, List<Type> knownTypes = null)
        {
            // Unlike the non-generic overload, there is no retry or init call; a mismatched node
            // gives default(T) and one log line.
            T retObj = default(T);
            
            XmlSerializer s = getXMLWriter(typeof(T));
            
            XmlReader reader = new XmlNodeReader(node);

            if (s.CanDeserialize(reader))
            {
                retObj = (T)s.Deserialize(reader);
            }
            else
                Debug.LogError("cannot deserialize: " + node.OuterXml);    

            return retObj;
        }



        /// <summary>
        /// Serializes the particular object and returns as a XML string
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="value">Object to serialize to XML string representation.</param>
        /// <param name="knownTypes">List of know types.</param>
        /// <typeparam name="T">The generic type of object to serialize.</typeparam>
        public static string serializeString<T>(T value, List<Type> knownTypes = null)
        {
            // A null value gives a null string, not an empty document.
            if (value == null)
            {
                return null;
            }
            
            XmlSerializer serializer = getXMLWriter(typeof(T));
            XmlWriterSettings settings = new XmlWriterSettings();
            // The encoding setting affects only the declaration text; a StringWriter always
            // produces UTF-16 .NET strings.
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, value);
                }
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Deserialize the xml string represending a serialized object to the generic type passed.
        /// </summary>
        /// <returns>Type deserialized object.</returns>
        /// <param name="xml">XML string representation of serialized object.</param>
        /// <param name="knownTypes">A list of known types that can be desierlized to T</param>
        /// <typeparam name="T">The 1st type generic parameter.</typeparam>
        public static T deserializeString<T>(string xml, List<Type> knownTypes = null)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }
            
            XmlSerializer serializer = getXMLWriter(typeof(T));

            XmlReaderSettings settings = new XmlReaderSettings();
            // With no resolver, external entities and DTD references are not fetched while
            // reading.
            settings.XmlResolver = null;

            using (StringReader textReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                {
                    try
                    {
                        return (T)serializer.Deserialize(xmlReader);
                    }
                    catch (Exception e)
                    {
                        // CanDeserialize is read from the reader after the failure, at whatever
                        // position the exception left it.
                        Debug.LogError(serializer.CanDeserialize(xmlReader) + "Exception: " + e);
                        return default(T);
                    }
                }
            }
        }

        private static void UnknownElement(object sender, XmlElementEventArgs e)
        {
            Debug.LogError(e.Element.Name + " : " + e.LineNumber + ", " + e.LinePosition);
        }

        private static void UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            Debug.LogError(e.Attr.Name + ": " + e.Attr.InnerText + " : " + e.LineNumber + ", " + e.LinePosition + "\n" + e.Attr.SchemaInfo);
        }

        private static void UnknownNode(object sender, XmlNodeEventArgs e)
        {
            Debug.LogError(e.Name + " : " + e.LineNumber + ", " + e.LinePosition);
        }

        private static void UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
            Debug.LogError(e.UnreferencedObject.GetType() + " : " + e.UnreferencedId);
        }

        public static void deleteDirectory(string directoryPath)
        {
            // Only the empty string is skipped; a null path passes this check.
            if (directoryPath!=string.Empty)
            {
                Debug.Log("deleteDirectory:"+directoryPath);
                // The existence check is on directoryPath itself, so a missing folder is skipped.
                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath,true);    
            }
        }

        /// <summary>
        /// serializes a particular object and saves it to an xml file
        /// </summary>
        public static void serializeToFile<T>(T obj, string path, List<Type> knownTypes = null, bool createPathToFile = false, bool refreshAssetDatabase = true)
        {
            // Only the immediate folder check runs; CreateDirectory makes any missing parents too.
            // refreshAssetDatabase is not used.
            if (createPathToFile)
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            
            XmlNode node = serialize<T>(obj, knownTypes);
            
            // Saving the owner document writes the whole fresh document built by serialize, so the
            // file holds just this object.
            node.OwnerDocument.Save(path);
        }

        /// <summary>
        /// directly writes the xml node to an xml file
        /// </summary>
        public static void writeToFile(XmlNode node, string path, bool createPathToFile = false, bool refreshAssetDatabase = true)
        {
            if (createPathToFile)
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            node.OwnerDocument.Save(path);
        }
        
        /// <summary>
        /// Any mode other than the two listed returns default(T) without logging.
        /// </summary>
        public static T deserialize<T>(cauSerializer.DeserializeMode mode, string path, List<Type> knownTypes = null)
        {
            if (mode == cauSerializer.DeserializeMode.FromFile)
                return deserializeFromFile<T>(path, knownTypes);
            else if (mode == cauSerializer.DeserializeMode.FromResources)
                return deserializeFromResources<T>(path, knownTypes);

            return default(T);
        }
        
        public static T deserializeFromFile<T>(string path, List<Type> knownTypes = null)
        {
            if (File.Exists(path))
            {
                try
                {
                    
                    XmlSerializer deserializer = getXMLWriter(typeof(T));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // The file is read with no resolver, like deserializeString.
                    settings.XmlResolver = null;
                    using (StreamReader textReader = new StreamReader(path))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                        {
                            return (T)deserializer.Deserialize(xmlReader);
                        }
                    }
                }
                catch (Exception e)
                {
                    Exception tmpE = e;
                    // Each nested inner exception is logged in turn, because XmlSerializer usually
                    // wraps the real cause.
                    while (tmpE != null)
                    {
                        Debug.LogError("Error Loading: " + tmpE.Message + " path: "+path + "\n Except: "+tmpE.StackTrace);
                        tmpE = tmpE.InnerException;
                    }
                }
            }
            else
                Debug.LogError("deserialize<T>: " + path + " not found.");

            return default(T);
        }

        public static T deserializeFromResources<T>(string path, List<Type> knownTypes = null)
        {
            // The asset is borrowed from the pool and handed back once its text is read.
            TextAsset asset = caResourcePool.withdraw(path,null) as TextAsset;

            if (asset!=null)
            {
                T obj = deserializeString<T>(asset.text, knownTypes);
                
                caResourcePool.deposit<TextAsset>(ref asset);

                return obj;
            }
            else
            {
                Debug.LogError("Could not deserializeFromResources. No file at Path: " + path);
                return default(T);
            }
        }

        public enum DeserializeMode
        {
            FromFile = 0,
            FromResources = 1,
        }
    }
}
