/*
 * Serializes a Unity object hierarchy into an XML document by reflection. Each write overload
 * builds a fresh document with a declaration and a castleUiLayout root, then passes its input to
 * one of the readWDT overloads, which append nodes under a given parent and recurse. GameObjects
 * become GameObject elements that hold a Component element for each iSimState component, followed
 * by their child GameObjects. Transforms become Transform elements with only position, rotation
 * and localScale, and Castle.Serialization.iSerializable values become CustomClass elements.
 * Inside Component and CustomClass elements, public members become Property or Field elements
 * holding ToString text, while arrays and collections go through handleArray and handelCollection,
 * which can call back into readWDT. The last built document is kept in xmlDoc, so a write must
 * come before saveToPath(string) or getValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Reflection;
using System;
using System.Globalization;

namespace CyleTia.Sim
{



    /// <summary>
    /// An instance only keeps the document from its latest write; the public static readWDT
    /// overloads take the target XmlDocument and parent explicitly, so they can append into any
    /// document without an instance.
    /// </summary>
    public class ComponentWriter_XML
    {

        /// <summary>
        /// Null until the first write; every write assigns a brand-new document instead of
        /// appending to the old one, so earlier output is discarded.
        /// </summary>
        protected XmlDocument xmlDoc;


        public ComponentWriter_XML()
        {

        }

        /// <summary>
        /// Builds a document whose root holds one GameObject element for topWindow, with its
        /// iSimState components and its whole child hierarchy nested inside. The declaration is
        /// appended before the root so it is the document's first node, as XML requires.
        /// </summary>
        public void write(GameObject topWindow)
        {
            xmlDoc = new XmlDocument();

            XmlNode nn = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration,
                string.Empty, null);


            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);


            xmlDoc.AppendChild(nn);
            xmlDoc.AppendChild(root);

            readWDT(xmlDoc, root, topWindow);

        }

		/// <summary>
		/// Same document shape, but the top node is a Transform element, so the output holds only
		/// position, rotation and localScale for topWindow and each descendant transform, and no
		/// components.
		/// </summary>
		public void write (Transform topWindow)
		{
			xmlDoc = new XmlDocument();
			
			XmlNode nn = xmlDoc.CreateNode (XmlNodeType.XmlDeclaration,
                string.Empty, null);
			
			
			XmlNode root = xmlDoc.CreateNode (XmlNodeType.Element, "castleUiLayout", null);
			
			
			xmlDoc.AppendChild (nn);
			xmlDoc.AppendChild (root);
			
			readWDT (xmlDoc, root, topWindow);


		}

        /// <summary>
        /// Writes several components side by side under one root. Each item's static type is
        /// Component, so every item, even a Transform, goes to the Component overload of readWDT
        /// and becomes a Component element with reflected properties and fields. An empty list
        /// leaves just the declaration and an empty root.
        /// </summary>
        public void write(List<Component> windows)
        {
            xmlDoc = new XmlDocument();

            XmlNode nn = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration,
                string.Empty, null);


            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);


            xmlDoc.AppendChild(nn);
            xmlDoc.AppendChild(root);

            foreach (var item in windows)
            {
                readWDT(xmlDoc, root, item);
            }
        }

		/// <summary>
		/// Rebuilds the document from topWindow before saving, so whatever xmlDoc held is replaced
		/// and then written to resourcePath.
		/// </summary>
		public void saveToPath(GameObject topWindow, string resourcePath)
		{
			this.write(topWindow);
			xmlDoc.Save(resourcePath);
		}

		/// <summary>
		/// Transform variant of the call above: rebuild first, then save to resourcePath.
		/// </summary>
		public void saveToPath(Transform topWindow, string resourcePath)
		{
			this.write(topWindow);
			xmlDoc.Save(resourcePath);
		}

		
		/// <summary>
		/// Saves whatever the last write built without rebuilding; xmlDoc is only assigned inside
		/// write, so a write has to come first.
		/// </summary>
		public void saveToPath(string resourcePath)
		{
			xmlDoc.Save(resourcePath);
		}

		/// <summary>
		/// Returns the last built document, declaration included, as one XML string without
		/// touching the file system; like saveToPath(string) it depends on a prior write.
		/// </summary>
		public string getValue()
		{
			return xmlDoc.OuterXml;
		}

        /// <summary>
        /// A gameobject data read.
        /// </summary>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, GameObject wdt)
        {
            //component描述
            //need:name
            //each stater:
                //input type
                //input name input value
                // prefix : 
                //FIELD : fieldname fieldvalue 
                // ARRAY : arrayname arrayvalue[]
                //PROPERTY : propertyname propertyvalue
                //SERIALIZATION COMPONENT : Sim.XXX glance as a name
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "GameObject", null);

            // The new node is always returned; with a null parent it stays detached, so the caller
            // decides where it goes.
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }

            //屬性:name
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = wdt.name;

            parentNode.Attributes.Append(nameAtt);

            //get iSimState
            Component[] states = wdt.GetComponents<Component>().OfType<iSimState>().Cast<Component>().ToArray();

            // Only components implementing iSimState are written, in GetComponents order;
            // Transform and other Unity components are left out unless they implement it. Cast
            // back to Component keeps the static type so that the Component overload of readWDT is
            // chosen.
            for(int i = 0; i<states.Length; i++)
            {
                readWDT(xmlDoc, parentNode, states[i]);
            }

            //read the gameobj's childs if had
            for (int i = 0; i < wdt.transform.childCount; i++)
            {
                // Children are visited after the components, depth first, so within each
                // GameObject element the Component elements come before the child GameObject
                // elements.
                readWDT(xmlDoc, parentNode, wdt.transform.GetChild(i).gameObject);
            }

            return parentNode;
        }

        /// <summary>
        /// read a Component (by windows)
        /// </summary>
        public static XmlNode readWDT (XmlDocument xmlDoc, XmlNode parent, Component wdt)
        {
            // Writes one Component element named after the owning GameObject, since Component.name
            // returns that name, then one child per public instance property and field. A warning
            // is logged for every component read.
            UnityEngine.Debug.LogWarning(wdt.name + ": read Component");

            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Component", null);
            
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            //屬性:name
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = wdt.name;
            
            XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            // Type.ToString gives the namespace-qualified name without assembly, unlike the
            // assembly-qualified name used on Collection elements.
            typeAtt.Value = wdt.GetType().ToString();
            //new type with name and parameter
            
            parentNode.Attributes.Append(nameAtt);
            parentNode.Attributes.Append (typeAtt);
            //properties
            
            PropertyInfo[] proInfos = wdt.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            
            for(int i = 0; i<proInfos.Length; i++)
            {
                // Members whose type namespace is exactly UnityEngine (Transform, GameObject,
                // Vector3 and the like) are skipped, as are XmlIgnore members; types in
                // sub-namespaces such as UnityEngine.UI are not skipped, and string members such
                // as name and tag are still written. The branches below are tried in order, so a
                // serializable type is written as CustomClass even if it is also an array or
                // collection.
                if(proInfos[i].PropertyType.Namespace == "UnityEngine"
                    || proInfos[i].GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).Length > 0)
                    continue;
                
                //serialization component

                if(proInfos[i].PropertyType.GetInterface("Castle.Serialization.iSerializable") != null)
                {
                    //test if is null or not
                    var x = proInfos[i].GetGetMethod().Invoke(wdt, null);
                    // A null serializable value is replaced by an instance from the type's
                    // parameterless constructor so its structure is still written; that instance
                    // is only written, not stored back into the property. A type without such a
                    // constructor makes GetConstructor return null and the Invoke call throw.
                    if(x == null)
                        x = proInfos[i].PropertyType.GetConstructor(new Type[]{}).Invoke(null);
                    
                    // The CustomClass element takes the property name as its name attribute.
                    readWDT(xmlDoc, parentNode, proInfos[i].Name, x);
                }
                
                //List or Array
                else if(proInfos[i].PropertyType.IsArray)
                {
                    handleArray(xmlDoc, parentNode, proInfos[i], proInfos[i].GetValue(wdt, null));
                }
                else if(proInfos[i].PropertyType.GetInterface("ICollection") != null)
                {
                    // GetInterface matches by simple name, so this catches types implementing the
                    // non-generic System.Collections.ICollection, such as List<T> and
                    // Dictionary<K,V>. A generic collection that only implements ICollection<T>,
                    // such as HashSet<T>, falls through to the plain Property branch.
                    handelCollection(xmlDoc, parentNode, proInfos[i], proInfos[i].GetValue(wdt, null));
                }
                
                else
                {
                    XmlNode p = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                    
                    XmlAttribute pNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                    XmlAttribute pValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                    
                    pNameAtt.Value = proInfos[i].Name;
                    // The type attribute records the declared property type, not the runtime type
                    // of the value.
                    pValueAtt.Value = proInfos[i].PropertyType.ToString();
                    
                    p.Attributes.Append(pNameAtt);
                    p.Attributes.Append(pValueAtt);
                    
                    var value = proInfos[i].GetValue(wdt, null);
                    // A null value becomes a single space so every Property element has text;
                    // other values use their own ToString, which for floats and doubles follows
                    // the current culture.
                    p.InnerText = value != null ? value.ToString() : " ";
                    
                    parentNode.AppendChild(p);
                }      
            }
            //fields
            FieldInfo[] f = wdt.GetType().GetFields(BindingFlags.Instance |  BindingFlags.Public);
            
            for(int i = 0; i<f.Length; i++)
            {
                // Fields use the same filters as properties but test array and collection before
                // the serializable interface, the reverse of the property order above.
                if(f[i].FieldType.Namespace == "UnityEngine" || f[i].GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).Length > 0)
                    continue;
                Debug.Log(f[i].FieldType);
                Debug.Log (f[i].FieldType.IsArray);
                Debug.Log (f[i].FieldType.IsGenericType);
                
                if(f[i].FieldType.IsArray)
                {
                    handleArray(xmlDoc, parentNode, f[i], f[i].GetValue(wdt));
                }
                else if(f[i].FieldType.GetInterface("ICollection") != null)
                {
                    handelCollection(xmlDoc, parentNode, f[i], f[i].GetValue(wdt));
                }
                
                else if (f [i].FieldType.GetInterface ("Castle.Serialization.iSerializable") != null) {
                    
                    // Unlike the property branch, a null serializable field is filled with a new
                    // instance that is stored back on the component, so writing changes the live
                    // object and later writes see that instance.
                    if (f [i].GetValue (wdt) == null) {
                        var ct = f [i].FieldType.GetConstructor (new Type[]{});
                        f [i].SetValue (wdt, ct.Invoke(null));
                    }
                    
                    
                    readWDT (xmlDoc, parentNode, f [i].Name, f [i].GetValue (wdt));
                }
                else
                {
                    XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                    
                    XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                    XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                    
                    fNameAtt.Value = f[i].Name;
                    fValueAtt.Value = f[i].FieldType.ToString();
                    
                    field.Attributes.Append(fNameAtt);
                    field.Attributes.Append(fValueAtt);
					// Same null rule as properties: a single space stands in for a null value.
					field.InnerText = f [i].GetValue (wdt) != null ? f [i].GetValue (wdt).ToString () : " ";
                    
                    parentNode.AppendChild(field);
                }
            }//end of field
            
            return parentNode;
        }

        //處理array
        static XmlNode handleArray(XmlDocument xmlDoc, XmlNode parent, FieldInfo info, object obj)
        {
            // Writes a Collection element for an array field: the field name, the array's
            // assembly-qualified type, and one Field child per element named by its index, holding
            // its ToString text or a space for null. For an int[] of 3 and 5 this gives Field 0
            // with text 3 and Field 1 with text 5. Elements are never recursed into, so arrays of
            // components or serializable classes only record ToString text.
            Debug.Log(obj != null ? obj.GetType() : info.FieldType);
            // Relies on the array implementing IList. A null field value is written as an
            // empty collection.
            IList list = obj as IList ?? new object[0];
            
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = info.Name;
            
            XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            typeAtt.Value = info.FieldType.AssemblyQualifiedName;
            
            parentNode.Attributes.Append(nameAtt);
            parentNode.Attributes.Append(typeAtt);
            
            for(int i = 0; i<list.Count; ++i)
            {
                XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                
                XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                
                fNameAtt.Value = i.ToString();
                // The type attribute comes from the declared array element type, so every child
                // carries the same type whatever each element's runtime type is.
                fValueAtt.Value = info.FieldType.GetElementType().ToString();
                
                field.Attributes.Append(fNameAtt);
                field.Attributes.Append(fValueAtt);
                field.InnerText = list[i] != null ? list[i].ToString() : " " ;
                
                parentNode.AppendChild(field);
            }
            
            return parentNode;
        }

        //處理array
        static XmlNode handleArray(XmlDocument xmlDoc, XmlNode parent, PropertyInfo info, object obj)
        {
            // Property counterpart of the field version above with the same output, except that
            // obj is dereferenced at once with no empty-array substitute, so the property value
            // must be non-null.
            Debug.Log(obj.GetType());
            IList list = obj as IList;
            
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = info.Name;
            
            XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            typeAtt.Value = info.PropertyType.AssemblyQualifiedName;
            
            parentNode.Attributes.Append(nameAtt);
            parentNode.Attributes.Append(typeAtt);
            
            for(int i = 0; i<list.Count; ++i)
            {
                XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                
                XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                
                fNameAtt.Value = i.ToString();
                fValueAtt.Value = info.PropertyType.GetElementType().ToString();
                
                field.Attributes.Append(fNameAtt);
                field.Attributes.Append(fValueAtt);
                field.InnerText = list[i] != null ? list[i].ToString() : " " ;
                
                parentNode.AppendChild(field);
            }
            
            return parentNode;
        }

        /// <summary>
        /// Handels the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        static XmlNode handelCollection(XmlDocument xmlDoc,XmlNode parent, FieldInfo info, object obj)
        {
            // The Collection element is attached before its contents are read, so it stays in the
            // parent even when nothing is written inside it. obj must be non-null, since its Count
            // or enumeration is used without a check.
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            //判定是不是list
            if (info.FieldType.GetInterface("IList") != null && info.FieldType.IsGenericType)
            {
                // Reached for generic lists such as List<T>; every other collection that reaches
                // this method takes the else branch below.
                IList list = obj as IList;
                
                XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                nameAtt.Value = info.Name;
                
                XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                typeAtt.Value = info.FieldType.AssemblyQualifiedName;
                
                parentNode.Attributes.Append(nameAtt);
                parentNode.Attributes.Append(typeAtt);
                
                
                // Each element is routed by runtime type: a GameObject becomes a nested GameObject
                // element, a Castle.Serialization.iSerializable value a CustomClass named by its
                // runtime type, an iSimState value a Component element, and anything else, nulls
                // included, a Field element.
                for(int i = 0; i<list.Count; ++i)
                {
                    Debug.Log(list[i] != null ? list[i].GetType() : null);
                    if (list[i] != null && list[i].GetType() == typeof(GameObject))
                    {
                        readWDT(xmlDoc, parentNode, list[i] as GameObject);
                        continue;
                    }
                    
                    if (list[i] != null && list[i].GetType().GetInterface("Castle.Serialization.iSerializable") != null)
                    {
                        if (list[i] == null)
                        {
                            list[i] = info.FieldType.GetConstructor(new Type[]{}).Invoke(null);
                        }
                        
                        readWDT (xmlDoc, parentNode, list[i].GetType().ToString(), list[i]);
                        continue;
                    }
                    
                    if (list[i] != null && list[i].GetType().GetInterface("iSimState") != null)
                    {
                        Debug.Log(list[i]);
                        if (list[i] == null)
                        {
                            Debug.Log("null");
                        }
                        readWDT(xmlDoc, parentNode, list[i] as Component);
                        continue;
                    }
                    
                    XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                    
                    XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                    XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                    
                    fNameAtt.Value = "object";
                    // The first generic argument is the declared element type, so a List<int>
                    // holding 7 yields a Field with name object, type System.Int32 and text 7.
                    fValueAtt.Value = info.FieldType.GetGenericArguments()[0].ToString();
                    
                    field.Attributes.Append(fNameAtt);
                    field.Attributes.Append(fValueAtt);
					field.InnerText = list[i] != null ? list [i].ToString () : " ";
                    
                    parentNode.AppendChild(field);
                    
                }
            }
            else 
            {
                // Reached by Dictionary<K,V> and by non-generic collections such as ArrayList,
                // which are not generic even though they implement IList.
                ICollection list = obj as ICollection;
                
                XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                nameAtt.Value = info.Name;
                
                XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                // Only the part before the backtick is kept, so Dictionary<string,int> is recorded
                // as System.Collections.Generic.Dictionary without its type arguments; a
                // non-generic type name has no backtick and stays whole.
                typeAtt.Value = info.FieldType.ToString().Split('`')[0];
                
                parentNode.Attributes.Append(nameAtt);
                parentNode.Attributes.Append(typeAtt);
                
                Debug.Log(list.Count);
                Debug.Log(info.FieldType.GetGenericArguments().Length);
                
                // For a dictionary each item is a KeyValuePair and the inner loop runs once per
                // generic argument, so twice: index 0 handles the key and index 1 the value. A
                // non-generic collection has no generic arguments, so the loop body never runs and
                // the Collection element stays empty.
                foreach(var item in list)
                {

                    //處理一次的屬性
                    for (int i = 0; i < info.FieldType.GetGenericArguments ().Length; i++) {
                        
                        Debug.Log (info.Name + " : " + info.FieldType.GetGenericArguments () [i]);
                        
                        //if iscomponent ...
                        if (info.FieldType.GetGenericArguments () [i] == typeof(GameObject)) {
                            
                            //how to get it´s name?
                            for (int j = 0; j < item.GetType ().GetProperties ().Length; j++) {
                                Debug.Log (item.GetType ().GetProperties () [j].Name);
                            }
                            
                            for (int j = 0; j < item.GetType ().GetFields ().Length; j++) {
                                Debug.Log (item.GetType ().GetFields () [j].Name);
                            }
                            
                            // The item's i-th public property is paired by position with the i-th
                            // generic argument, matching Key and Value of a dictionary entry, and
                            // its value is written as a GameObject element.
                            readWDT (xmlDoc, parentNode, item.GetType ().GetProperties () [i].GetValue (item, null) as GameObject);
                        } else {
                            //if its a component ...
                            
                            if (info.FieldType.GetGenericArguments () [i].GetInterface ("Castle.Serialization.iSerializable") != null) {
                                // Positions whose declared type implements the serializable
                                // interface are skipped entirely, so for a dictionary whose value
                                // type implements it only the keys are written.
                                continue;
                            }
                            
                            // When the value found by the same positional pairing implements
                            // iSimState it is written as a full Component element instead of a
                            // text Field.
                            if (item.GetType ().GetProperties () [i].GetValue (item, null).GetType ().GetInterface ("iSimState") != null) {
                                readWDT (xmlDoc, parentNode, item.GetType ().GetProperties () [i].GetValue (item, null) as Component);
                            } 
                            else {
                                XmlNode field = xmlDoc.CreateNode (XmlNodeType.Element, "Field", null);
                                
                                XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode (XmlNodeType.Attribute, "name", null);
                                XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode (XmlNodeType.Attribute, "type", null);
                                
                                // Even positions are labelled Key and odd ones Value, which fits
                                // the two type arguments of a dictionary.
                                fNameAtt.Value = i % 2 == 0 ? "Key" : "Value";
                                fValueAtt.Value = info.FieldType.GetGenericArguments () [i].ToString ();
                                
                                field.Attributes.Append (fNameAtt);
                                field.Attributes.Append (fValueAtt);
                                // The text is cut out of the item's ToString: a
                                // KeyValuePair<string,int> of hp and 5 prints [hp, 5], loses its
                                // brackets, and splits on commas into hp and ' 5', so the Key gets
                                // hp and the Value gets 5 with a leading space.
                                field.InnerText = item != null ? item.ToString ().Replace ("[", string.Empty).Replace ("]", string.Empty).Split (',') [i] : " ";
                                
                                parentNode.AppendChild (field);
                            }
                        }
                    }

                }
                return parentNode;
            }
            
            return parentNode;
        }



        /// <summary>
        /// Handels the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        static XmlNode handelCollection(XmlDocument xmlDoc, XmlNode parent, PropertyInfo info, object obj)
        {
            // Property counterpart of the field overload, with the same element layout and
            // branches. List elements are read without a null test before their type is checked,
            // so every element of a generic list must be non-null here.
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            //判定是不是list
            if (info.PropertyType.GetInterface("IList") != null && info.PropertyType.IsGenericType)
            {
                IList list = obj as IList;
                
                XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                nameAtt.Value = info.Name;
                
                XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                typeAtt.Value = info.PropertyType.AssemblyQualifiedName;
                
                parentNode.Attributes.Append(nameAtt);
                parentNode.Attributes.Append(typeAtt);
                
                
                for(int i = 0; i<list.Count; ++i)
                {
                    Debug.Log(list[i].GetType());
                    if (list[i].GetType() == typeof(GameObject))
                    {
                        readWDT(xmlDoc, parentNode, list[i] as GameObject);
                        continue;
                    }
                    
                    if (list[i].GetType().GetInterface("Castle.Serialization.iSerializable") != null)
                    {
                        if (list[i] == null)
                        {
                            list[i] = info.PropertyType.GetConstructor(new Type[]{}).Invoke(null);
                        }
                        
                        readWDT (xmlDoc, parentNode, list[i].GetType().ToString(), list[i]);
                        continue;
                    }
                    
                    if (list[i].GetType().GetInterface("iSimState") != null)
                    {
                        Debug.Log(list[i]);
                        if (list[i] == null)
                        {
                            Debug.Log("null");
                        }
                        readWDT(xmlDoc, parentNode, list[i] as Component);
                        continue;
                    }
                    
                    XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                    
                    XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                    XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                    
                    fNameAtt.Value = "object";
                    fValueAtt.Value = info.PropertyType.GetGenericArguments()[0].ToString();
                    
                    field.Attributes.Append(fNameAtt);
                    field.Attributes.Append(fValueAtt);
					field.InnerText = list[i] != null ? list [i].ToString () : " ";
                    
                    parentNode.AppendChild(field);
                    
                }
            }
            else 
            {
                ICollection list = obj as ICollection;
                
                XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                nameAtt.Value = info.Name;
                
                XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                typeAtt.Value = info.PropertyType.ToString().Split('`')[0];
                
                parentNode.Attributes.Append(nameAtt);
                parentNode.Attributes.Append(typeAtt);
                
                Debug.Log(list.Count);
                Debug.Log(info.PropertyType.GetGenericArguments().Length);
                
                foreach(var item in list)
                {

                    
                    //處理一次的屬性
                    for (int i = 0; i < info.PropertyType.GetGenericArguments ().Length; i++) {
                        
                        Debug.Log (info.Name + " : " + info.PropertyType.GetGenericArguments () [i]);
                        
                        //if iscomponent ...
                        if (info.PropertyType.GetGenericArguments () [i] == typeof(GameObject)) {
                            
                            //how to get it´s name?
                            for (int j = 0; j < item.GetType ().GetProperties ().Length; j++) {
                                Debug.Log (item.GetType ().GetProperties () [j].Name);
                            }
                            
                            for (int j = 0; j < item.GetType ().GetFields ().Length; j++) {
                                Debug.Log (item.GetType ().GetFields () [j].Name);
                            }
                            
                            readWDT (xmlDoc, parentNode, item.GetType ().GetProperties () [i].GetValue (item, null) as GameObject);
                        } else {
                            //if its a component ...
                            
                            if (info.PropertyType.GetGenericArguments () [i].GetInterface ("Castle.Serialization.iSerializable") != null) {
                                continue;
                            }
                            
                            if (item.GetType ().GetProperties () [i].GetValue (item, null).GetType ().GetInterface ("iSimState") != null) {
                                readWDT (xmlDoc, parentNode, item.GetType ().GetProperties () [i].GetValue (item, null) as Component);
                            } 
                            else {
                                XmlNode field = xmlDoc.CreateNode (XmlNodeType.Element, "Field", null);
                                
                                XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode (XmlNodeType.Attribute, "name", null);
                                XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode (XmlNodeType.Attribute, "type", null);
                                
                                fNameAtt.Value = i % 2 == 0 ? "Key" : "Value";
                                fValueAtt.Value = info.PropertyType.GetGenericArguments () [i].ToString ();
                                
                                field.Attributes.Append (fNameAtt);
                                field.Attributes.Append (fValueAtt);
                                field.InnerText = item != null ? item.ToString ().Replace ("[", string.Empty).Replace ("]", string.Empty).Split (',') [i] : " ";
                                
                                parentNode.AppendChild (field);
                            }
                        }
                    }

                }
                return parentNode;
            }
            
            return parentNode;
        }

        /// <summary>
        /// Transofrm data read
        /// </summary>
        /// <returns>The WD.</returns>
        /// <param name="wdt">Wdt.</param>
        public static XmlNode readWDT(XmlDocument xmlDoc,XmlNode parent, Transform wdt)
        {
            //component描述
            //need:name
            //each stater:
            //input type
            //input name input value
            // prefix : 
            //FIELD : fieldname fieldvalue 
            // ARRAY : arrayname arrayvalue[]
            //PROPERTY : propertyname propertyvalue
            //SERIALIZATION COMPONENT : Sim.XXX glance as a name
            
            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "Transform", null);
            
            // Writes a Transform element with the transform's name and runtime type, then, of its
            // public instance properties, only position, rotation and localScale, followed by a
            // nested Transform element for each child. Components and all other properties are not
            // written.
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }
            
            
            //屬性:name
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = wdt.name;
            
            XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            typeAtt.Value = wdt.GetType().ToString();
            //contain information with type
            
            parentNode.Attributes.Append(nameAtt);
            parentNode.Attributes.Append (typeAtt);
            
            PropertyInfo[] proInfos = wdt.GetType().GetProperties(BindingFlags.Instance
                | BindingFlags.Public);
            
            for(int i = 0; i<proInfos.Length; i++)
            {
                // position and rotation are the world-space values and localScale is local. The
                // three come out in the order reflection lists the properties, not the order of
                // this test.
                if(proInfos[i].Name == "position" || proInfos[i].Name == "rotation" || proInfos[i].Name == "localScale")
                {
                    if(proInfos[i].PropertyType.GetInterface("Castle.Serialization.iSerializable") != null)
                    {
                        readWDT(xmlDoc, parentNode, proInfos[i].Name, proInfos[i].GetGetMethod().Invoke(wdt, null));
                    }
                    else
                    {
                        //else handle normal property

                        XmlNode p = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                        
                        XmlAttribute pNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute pValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        
                        pNameAtt.Value = proInfos[i].Name;
                        pValueAtt.Value = proInfos[i].PropertyType.ToString();
                        
                        p.Attributes.Append(pNameAtt);
                        p.Attributes.Append(pValueAtt);
                        
                        var obj = proInfos[i].GetValue(wdt, null);
                        // Vectors are written as x,y,z and quaternions as x,y,z,w using the
                        // invariant culture, so the decimal separator is always a dot and the
                        // commas stay unambiguous; a position of (1.5, 0, -2) becomes 1.5,0,-2.
                        if(obj.GetType() == typeof(Vector3))
                        {
                            Vector3 v = (Vector3)obj;
                            p.InnerText = v.x.ToString(CultureInfo.InvariantCulture) + "," + v.y.ToString(CultureInfo.InvariantCulture) + "," + v.z.ToString(CultureInfo.InvariantCulture);
                        }
                        else if(obj.GetType() == typeof(Quaternion))
                        {
                            Quaternion q = (Quaternion)obj;
                            p.InnerText = q.x.ToString(CultureInfo.InvariantCulture) + "," + q.y.ToString(CultureInfo.InvariantCulture) + "," + q.z.ToString(CultureInfo.InvariantCulture) + "," + q.w.ToString(CultureInfo.InvariantCulture);
                        }

                        
                        parentNode.AppendChild(p);

                    }
                    
                    
                }
            }


            // Recursion follows GetChild order, so siblings appear in hierarchy order and each
            // subtree is finished before the next sibling begins.
            for (int i = 0; i < wdt.childCount; i++)
            {
                readWDT(xmlDoc, parentNode, wdt.GetChild(i));
            }
            
            
            return parentNode;
        }

        /// <summary>
        /// "Deep" read a Serializable component
        /// even under the .net 2.0 level
        /// </summary>
        /// <returns>The WD.</returns>
        /// <param name="name">Name.</param>
        /// <param name="wdt">Wdt.</param>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, string name, object wdt)
        {
            //component描述
            //need:name
            //each stater:
                //input type
                //input name input value
                // prefix : 
                //FIELD : fieldname fieldvalue 
                // ARRAY : arrayname arrayvalue[]
                //PROPERTY : propertyname propertyvalue
                //SERIALIZATION COMPONENT : Sim.XXX glance as a name

            XmlNode parentNode = xmlDoc.CreateNode(XmlNodeType.Element, "CustomClass", null);

            // Writes a CustomClass element for a serializable value. The name attribute is
            // whatever the caller passes (a member name, or a runtime type name for list items),
            // and the type attribute is the runtime type. A null wdt still produces the element,
            // after its name is logged, with a single space as its type and no children.
            if (parent != null)
            {
                parent.AppendChild(parentNode);
            }




            if (wdt == null) {
                Debug.Log (name);
            }

            //屬性:name & type
            XmlAttribute nameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            nameAtt.Value = name;

            XmlAttribute typeAtt = (XmlAttribute)xmlDoc.CreateNode (XmlNodeType.Attribute, "type", null);
            typeAtt.Value = wdt != null ? wdt.GetType ().ToString () : " ";
            //contain information with type

            parentNode.Attributes.Append(nameAtt);
            parentNode.Attributes.Append (typeAtt);

            if (wdt != null) {

                //properties
                PropertyInfo[] proInfos = wdt.GetType().GetProperties();
                
                // GetProperties here, like GetFields below, is called without binding flags, so
                // public static members are included along with instance ones, unlike the
                // instance-only lookup in the Component overload.
                for(int i = 0; i<proInfos.Length; i++)
                {
                    if(proInfos[i].PropertyType.Namespace == "UnityEngine"
                        || proInfos[i].GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).Length > 0)
                        continue;
                    
                    //serialization component
                    if(proInfos[i].PropertyType.GetInterface("Castle.Serialization.iSerializable") != null)
                    {
                        // Nested serializable values recurse as they are, without the
                        // null-to-new-instance step used for components, so a null member becomes
                        // a CustomClass element with no children.
                        readWDT(xmlDoc, parentNode, proInfos[i].Name, proInfos[i].GetGetMethod().Invoke(wdt, null));
                    }
                    //List or Array
                    else if(proInfos[i].PropertyType.IsArray)
                    {
                        handleArray(xmlDoc, parentNode, proInfos[i], proInfos[i].GetValue(wdt, null));
                    }
                    else if(proInfos[i].PropertyType.GetInterface("ICollection") != null)
                    {
                        handelCollection(xmlDoc, parentNode, proInfos[i], proInfos[i].GetValue(wdt, null));
                    }
                        
                    else
                    {
                        XmlNode p = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                        
                        XmlAttribute pNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute pValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        
                        pNameAtt.Value = proInfos[i].Name;
                        pValueAtt.Value = proInfos[i].PropertyType.ToString();
                        
                        p.Attributes.Append(pNameAtt);
                        p.Attributes.Append(pValueAtt);

                        if(proInfos[i].GetValue(wdt, null) == null)
                        {
                            Debug.Log(proInfos[i].Name);
                            Debug.Log(proInfos[i].PropertyType);
                            Debug.Log(wdt);
                            Debug.Log(proInfos[i].GetValue(wdt, null));

                        }

                        // A null value is written as a single space, as in the other overloads.
                        p.InnerText = proInfos[i].GetValue(wdt, null) != null ? proInfos[i].GetValue(wdt, null).ToString() : " ";
                        
                        parentNode.AppendChild(p);
                    }      
                }
                
                //fields
                FieldInfo[] f = wdt.GetType().GetFields();
                
                for(int i = 0; i<f.Length; i++)
                {
                    if(f[i].FieldType.Namespace == "UnityEngine"  
                        || f[i].GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).Length > 0)
                        continue;

                    //傳出去時會問題
                    if(f[i].FieldType.GetInterface("Castle.Serialization.iSerializable")!= null)
                    {
                        // For fields the serializable test comes first here, matching the property
                        // order, whereas the Component overload tests arrays and collections
                        // first.
                        readWDT(xmlDoc, parentNode, f[i].Name, f[i].GetValue(wdt));
                    }

                    
                    //處理array & Collection
                    else if(f[i].FieldType.IsArray)
                    {
                        handleArray(xmlDoc, parentNode, f[i], f[i].GetValue(wdt));
                    }
                    else if(f[i].FieldType.GetInterface("ICollection") != null)
                    {
                        handelCollection(xmlDoc, parentNode, f[i], f[i].GetValue(wdt));
                    }
                   
                        
                    else
                    {
                        XmlNode field = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                        
                        XmlAttribute fNameAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute fValueAtt = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        
                        fNameAtt.Value = f[i].Name;
                        fValueAtt.Value = f[i].FieldType.ToString();
                        
                        field.Attributes.Append(fNameAtt);
                        field.Attributes.Append(fValueAtt);
						field.InnerText = f [i].GetValue (wdt) != null ? f [i].GetValue (wdt).ToString () : " ";
                        
                        parentNode.AppendChild(field);
                    }
                }//end of field
            }

            return parentNode;
        }


    }//end of CLASS


}
