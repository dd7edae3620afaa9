/*
 * Wraps an XmlDocument loaded from disk, with an optional XSD, and makes each structural edit
 * reversible: the change is applied, the whole document is validated again, and the change is
 * undone if validation fails. The constructor reads and compiles the schema, then loads the XML.
 * The schemaSet it builds is the shared state that decides whether validate checks anything at
 * all. Schema lookups walk an XML node's ancestry from the root down through the schema's global
 * elements and content groups, and getSystemTypeFor carries that walk on into .NET types by
 * reflection on member names. createXML and createNode build a new skeleton of required elements
 * and declared attributes. ShowCompileError turns every validation problem into an exception,
 * which validate reports as false and the constructor logs.
 */
namespace Castle.Utilities {

	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Schema;
	using System.Collections;
	using System.Collections.Generic;
	using Castle.Serialization;


	/// <summary>
	/// Each edit method returns false and leaves the document as it was when the edited document no
	/// longer validates; without a schema every edit succeeds.
	/// </summary>
	public class ValidatedXMLDocument {

		public delegate void ValidatedXMLDocumentDelegate(ValidatedXMLDocument sender);

		/// <summary>
		/// Raised after saveXML has written the file, with this document as sender; createXML does
		/// not raise it.
		/// </summary>
		public event ValidatedXMLDocumentDelegate OnSave;

		/// <summary>
		/// Stays null when no schema path is given; validate then accepts anything.
		/// </summary>
		protected XmlSchemaSet schemaSet;
		protected string xmlPath		= string.Empty;
		protected string schemaPath		= string.Empty;
		private XmlDocument xmlDoc;
		/// <summary>
		/// Holds the schema as read, with TargetNamespace cleared; the lookup methods read its
		/// global elements and types directly, so they need a schema path to have been given.
		/// </summary>
		private XmlSchema schema;

		public ValidatedXMLDocument(string xmlPath, string schemaPath, bool persistantValidation= false) {
			try {

				if(schemaPath != string.Empty){
					this.schemaPath	= schemaPath;
					this.xmlPath 	= xmlPath;

					// Open the XmlSchema.
					FileStream fs = new FileStream(schemaPath, FileMode.Open);
					// ShowCompileError throws on the first read error, so a bad schema jumps
					// straight to the catch below and leaves Doc null.
					schema = XmlSchema.Read(fs, ShowCompileError);

					// Resolve namespaces from the schema itself!
					schema.TargetNamespace = null;
					fs.Close();

					// Compile it.
					schemaSet = new XmlSchemaSet();
					schemaSet.ValidationEventHandler +=new ValidationEventHandler(ShowCompileError);
					schemaSet.Add(schema);
					// Compiling fills in the post-compilation properties (ElementSchemaType,
					// AttributeUses, ContentTypeParticle, BaseXmlSchemaType) that the lookup
					// methods and createNode read.
					schemaSet.Compile();
				}

				if(schemaSet != null){
					// Create the settings.
					XmlReaderSettings ds = new XmlReaderSettings();
					// When true the reader validates while loading, and because ShowCompileError
					// throws on any warning or error, an invalid file aborts the load.
					if(persistantValidation){
						// Set the schema.
						ds.Schemas.Add(schema);

						// Register the validation event (this will catch warnings too).
						ds.ValidationEventHandler += ShowCompileError;

						ds.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
						// ProcessSchemaLocation lets xsi:schemaLocation hints in the instance add
						// schemas during reading.
						ds.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
						ds.ValidationType = ValidationType.Schema;
					}
					else{
						// Without persistent validation the file loads as is, and the validate
						// result below is ignored, so an invalid document still ends up in Doc
						// with only a log entry.
						ds.ValidationType = ValidationType.None;
					}

					// Load the instance document and validate it.
					XmlReader r = XmlReader.Create(xmlPath, ds);
					
					xmlDoc = new XmlDocument();
					xmlDoc.Load(r);
					// Attaching the compiled set is what lets later validate calls check the whole
					// document against the schema.
					xmlDoc.Schemas = schemaSet;
					validate();
					r.Close();
				}
				else{
					this.xmlPath = xmlPath;
					xmlDoc = new XmlDocument();
					// With no schema, external resources such as a DTD are not resolved while
					// loading.
					xmlDoc.XmlResolver = null;
					xmlDoc.Load(xmlPath);
				}

			}
			catch(Exception e){
				// Failures are only logged, so the object is still created; Doc may then be null
				// or empty, and Root fails or returns null.
				UnityEngine.Debug.LogError("XMLEditor_UnityEditor exception:  reading: " + schemaPath + " \n" + e.Message);
			}
		}

		public XmlDocument Doc{
			get{
				return xmlDoc;
			}
		}

		public XmlNode Root{
			get{
				return xmlDoc.DocumentElement;
			}
		}

		public string XmlPath{
			get{
				return xmlPath;
			}
		}

		public string SchemaPath{
			get{
				return schemaPath;
			}
		}

		/// <summary>
		/// Scans the schema's global types in order and returns the first whose local name matches
		/// exactly, or null.
		/// </summary>
		public XmlSchemaType getSchemaElementTypeByName(string typeName)
		{
			foreach(XmlSchemaType j in schema.SchemaTypes.Values)
			{
				if(j.Name == typeName)
				{
					return j;
				}
			}
			return null;
		}

		/// <summary>
		/// getSchemaElementFor passes this list to getSchemaElementAt so that type names found in
		/// the instance can be matched against complex types.
		/// </summary>
		public List<XmlSchemaComplexType> getListComplexType()
		{
			List<XmlSchemaComplexType> returnList = new List<XmlSchemaComplexType>();
			foreach(XmlSchemaType j in schema.SchemaTypes.Values)
			{
				if(j is XmlSchemaComplexType)
				{
					returnList.Add(j as XmlSchemaComplexType);
				}
			}
			return returnList;
		}

		public SerializableSchemaObject getSchemaElementFor(XmlNode node)
		{
			Stack<KeyValuePair<string,string>> namePathForRoot = new Stack<KeyValuePair<string, string>>();//For generating a stack representing the depth of the node in the tree
			XmlNode parentNodeToCheck = node;
			if(parentNodeToCheck == null)
				return null;

			string labelTypeName = string.Empty;
			// xsi:type is matched by its literal attribute name, so a different prefix bound to
			// the schema-instance namespace is not seen.
			XmlAttribute nodeTypeAttr = getXmlAttributeByName(node, "xsi:type");
			if(nodeTypeAttr != null)
				labelTypeName = nodeTypeAttr.InnerText;


			// The walk stops below the document node, so the stack holds one pair per element from
			// the node up to the root, with the root on top. For <a><b xsi:type="T"/></a> queried
			// at b, the stack holds (b,T) under (a,a).
			while(parentNodeToCheck.ParentNode != null)
			{
				//First value is the name, second is the type
				string nodeTypeName = parentNodeToCheck.Name;

				XmlAttribute typeAttr = getXmlAttributeByName(parentNodeToCheck, "xsi:type");
				if(typeAttr != null)
				{
					nodeTypeName = typeAttr.Value;
				}

				namePathForRoot.Push( new KeyValuePair<string,string>(parentNodeToCheck.Name, nodeTypeName) );
				
				
				//Move up one level
				parentNodeToCheck = parentNodeToCheck.ParentNode;
			}


			XmlSchemaObjectCollection table = new XmlSchemaObjectCollection();			

			// The search starts from the schema's global elements, the only possible roots.
			foreach(XmlSchemaElement i in schema.Elements.Values)
				table.Add(i);
			
			//Get the derived element from the root
			
			SerializableSchemaObject element = getSchemaElementAt(namePathForRoot, table, getListComplexType());
			// An xsi:type on the queried node replaces the type label in the result, while the
			// schema object and base type found by the walk are kept.
			if( labelTypeName != string.Empty && element != null)
			{
				element = new SerializableSchemaObject(element.schemaObject, element.baseSchemaType, labelTypeName);
			}
			return element;
		}

		/// <summary>
		/// Compares the full qualified name, prefix included, and returns the first match; nodes
		/// without an attribute collection, such as text or the document itself, give null.
		/// </summary>
		public static XmlAttribute getXmlAttributeByName(XmlNode node, string attributeName)
		{
			if(node.Attributes != null)
			{
				for(int i =0; i < node.Attributes.Count; i++)
				{
					if(node.Attributes[i].Name == attributeName)
						return node.Attributes[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Walks up from the parent until an ancestor resolves to a schema element or carries
		/// xsi:type, then descends back to the node through .NET members named like the elements.
		/// </summary>
		public SerializableSchemaObject getSystemTypeFor(XmlNode node)
		{
			XmlNode parentNode = node.ParentNode;
			Stack<XmlNode> nodeStack = new Stack<XmlNode>();
			nodeStack.Push(node);

			XmlAttribute typeAttr = null;
			SerializableSchemaObject typeFor = null;

			// The stack starts with the node itself and gains each ancestor passed over, so
			// popping goes from the typed ancestor downward to the node.
			while(parentNode != null)
			{
				//Get the type of the parrent
				typeFor = getSchemaElementFor(parentNode);
				
				//Get the attribute from the parrent node
				typeAttr = getXmlAttributeByName(parentNode, "xsi:type");

				//If we found an attribute on the parrent, and we found a type, great!
				if( typeAttr != null)
				{
					// An ancestor with xsi:type ends the search either way; when the schema lookup
					// also worked, its base type string is the first argument, otherwise the
					// attribute value is passed for both.
					if(typeFor != null)
					{
						typeFor = new SerializableSchemaObject( typeFor.BaseTypeStr, typeAttr.Value);
					}
					else
					{
						typeFor = new SerializableSchemaObject( typeAttr.Value, typeAttr.Value);
					}

					break;
				}
				else{
					// Without xsi:type, an ancestor ends the search only when the schema walk
					// resolves it. The document node resolves to nothing, so the loop ends there.
					typeFor = getSchemaElementFor(parentNode);
					if(typeFor != null)
						break;
				}

				nodeStack.Push(parentNode);
				parentNode = parentNode.ParentNode;
			}



			Type derivedType = null;
			if(typeFor != null)
			{
				derivedType = typeFor.DerivedType;
				if(derivedType != null)
				{
					// Each level looks for a public property first, then a field, with exactly the
					// element's name; one missing member makes the whole result null. With typed
					// ancestor type A and a stack of x over y, the result is the type of A.x's
					// member y.
					while(nodeStack.Count > 0)
					{
						System.Reflection.PropertyInfo pInfo = derivedType.GetProperty( nodeStack.Peek().Name );
						System.Reflection.FieldInfo fInfo = derivedType.GetField( nodeStack.Peek().Name );
						
						if(pInfo != null){
							derivedType = pInfo.PropertyType;
						}
						else if(fInfo != null){
							derivedType = fInfo.FieldType;
						}
						else{
							return null;
						}
						nodeStack.Pop();
					}
				}
			}
			
			// The node's own xsi:type, resolved through SerializationInfo.GetType, becomes the
			// second type; otherwise the member type fills both. If no typed ancestor was found,
			// the first type is null.
			typeAttr = getXmlAttributeByName(node, "xsi:type");
			if(typeAttr != null)
				return new SerializableSchemaObject(derivedType , SerializationInfo.GetType( typeAttr.Value ) );
			else
				return new SerializableSchemaObject(derivedType , derivedType );
		}

		public SerializableSchemaObject getSystemTypeByName(XmlNode node)
		{
			
			// Resolves the element name directly, with no ancestry walk.
			Type t = SerializationInfo.GetType(node.Name);
			if(t != null){
				return new SerializableSchemaObject(t , t );
			}
			return null;
		}
		
		//Recusive method
		protected SerializableSchemaObject getSchemaElementAt(Stack<KeyValuePair<string, string>> namePathForRoot, XmlSchemaObjectCollection searchTable, List<XmlSchemaComplexType> complexTypeList)
		{
			// Each call consumes one path pair, so the recursion is as deep as the node; if the
			// pairs run out before the final match, the result is null.
			if(namePathForRoot.Count == 0){
				//Safe way to end the recursion.
				return null;
			}
				
			KeyValuePair<string, string> pair = namePathForRoot.Pop();
			string nameToFind = pair.Key;
			string pairTypeName = pair.Value;
			
			
			XmlSchemaComplexType parentElement = null;
			List<string> validSchemaTypesToSearchFor = null;


			// If the pair's type name, either the element name or its xsi:type, is a global
			// complex type, that type and its complex bases become acceptable matches, so a
			// derived xsi:type can select an element declared with a base type.
			foreach(XmlSchemaComplexType i in complexTypeList)
			{
				if(i.Name == pairTypeName)
				{
					
					//Get list of valid symbols for this
					validSchemaTypesToSearchFor = getSchemaElementBaseTypes(i);
					parentElement = i;
					break;
				}
			}
			
			foreach(XmlSchemaElement i in searchTable){
				// An element matches by its own name, or when its name or declared type name
				// appears in the base chain. Only the first match in table order is followed, with
				// no backtracking.
				if( i.Name == nameToFind || (validSchemaTypesToSearchFor != null && ( validSchemaTypesToSearchFor.Contains(i.Name) || validSchemaTypesToSearchFor.Contains(i.SchemaTypeName.ToString() ) )) )
				{
					// The last pair is the queried node itself.
					if(namePathForRoot.Count == 0)
					{
						// When the node's type name is a known complex type, a new element keeps
						// the found element's name but carries that complex type, so the result
						// shows the derived type rather than the declared one.
						if(parentElement != null)
						{
							//Hijack for lists
							XmlSchemaElement hijackedI = new XmlSchemaElement();
							hijackedI.Name = i.Name;
							hijackedI.SchemaType = parentElement;

							//Only works when represented by a complex type
							return new SerializableSchemaObject(hijackedI, i.ElementSchemaType, parentElement);
						}
						else
						{
							// Anonymous inline types sit in SchemaType; named ones appear only in
							// the compiled ElementSchemaType.
							XmlSchemaType elementType= i.SchemaType;
							if(i.SchemaType == null)
								elementType = i.ElementSchemaType;

							return new SerializableSchemaObject(i, elementType, elementType);
						}
					}
					else//else !(namePathForRoot.Count == 0)
					{

                        XmlSchemaGroupBase grubeSchema = null;
						
						// Children are searched in the content group of the matched named complex
						// type if there is one, else in the found element's own complex type;
						// simple content or a particle that is not a group ends the walk with
						// null.
						if(parentElement != null && parentElement.ContentTypeParticle is XmlSchemaGroupBase)
						{
							grubeSchema = parentElement.ContentTypeParticle as XmlSchemaGroupBase;
						}
						else if(i.ElementSchemaType is XmlSchemaComplexType)
						{
							XmlSchemaComplexType c = i.ElementSchemaType as XmlSchemaComplexType;
							if(c.ContentTypeParticle is XmlSchemaGroupBase)
							{
                                grubeSchema = c.ContentTypeParticle as XmlSchemaGroupBase;
							}
						}
						
						if(grubeSchema != null)
						{
							XmlSchemaObjectCollection _searchTable = grubeSchema.Items;
							return getSchemaElementAt(namePathForRoot, _searchTable, complexTypeList);
						}
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Elements that are not complex contribute only their own name.
		/// </summary>
		public List<string> getSchemaElementBaseTypes(XmlSchemaElement element)
		{
			if(element.ElementSchemaType is XmlSchemaComplexType)
			{
				XmlSchemaComplexType complex = element.ElementSchemaType as XmlSchemaComplexType;
				return getSchemaElementBaseTypes(complex);
			}
			else
			{
				//xs:element
				List<string> rv = new List<string>();
				rv.Add( element.Name);
				return rv;
			}
		}

		/// <summary>
		/// Returns the type name followed by each base type name up the chain, stopping at anyType.
		/// For C extends B extends A this gives C, B, A. Only complex bases below anyType are
		/// followed.
		/// </summary>
		public List<string> getSchemaElementBaseTypes(XmlSchemaComplexType element){
			List<string> rv = new List<string>();
			rv.Add( element.Name);

			if(element.BaseXmlSchemaType is XmlSchemaComplexType && element.BaseXmlSchemaType.Name != "anyType")
			{
				rv.AddRange( getSchemaElementBaseTypes ( (XmlSchemaComplexType) element.BaseXmlSchemaType) );
			}
			return rv;
		}

		/// <summary>
		/// createNode supplies default attributes and required children. On failure the element is
		/// detached but still returned through newNode.
		/// </summary>
		public bool addSchemaElementAt(XmlSchemaElement element, XmlNode targetNode, out XmlElement newNode)
		{
			newNode = createNode(Doc, element);
			targetNode.AppendChild( newNode );

			if(!validate()){
				targetNode.RemoveChild(newNode);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The attribute carries the schema default value; on failure it is removed again but still
		/// returned.
		/// </summary>
		public bool addSchemaAttributeAt(XmlSchemaAttribute attr, XmlNode targetNode, out XmlAttribute newAttribute)
		{
			newAttribute = createAttribute(Doc, attr);
			targetNode.Attributes.Append(newAttribute);

			if(!validate())
			{
				targetNode.Attributes.Remove(newAttribute);
				return false;
			}
			return true;
		}

		public bool removeXmlNode(XmlNode targetNode){
			try{
				XmlNode n = targetNode.ParentNode;
				
				// find the preceding node			
				XmlElement beforeNode = null;
				// Records the last element sibling before the target so a failed removal can put
				// it back right after that element; text and comment siblings are not tracked.
				foreach(XmlNode i in n.ChildNodes)
				{
					if(i != targetNode){
						if(i is XmlElement){
							beforeNode = i as XmlElement;
						}
					}
					else
						break;
				}
				
				if(n != null)
					n.RemoveChild(targetNode);

				if(!validate())
				{
					if(beforeNode == null){
						// With no earlier element sibling, the node goes back to the front of the
						// child list.
						n.PrependChild(targetNode);
					}
					else
					{
						n.InsertAfter(targetNode, beforeNode);
					}
					return false;
				}
			}
			catch(Exception){
			}
			// Reached both on success and after any swallowed exception, such as a target without
			// a parent.
			return true;
		}

		/// <summary>
		/// A node from another document is first deep-copied into this one, so the inserted node is
		/// the copy, not the argument.
		/// </summary>
		public bool insertBeforeXmlElement(XmlElement targetNode, XmlElement beforeNode){
			if(beforeNode.OwnerDocument != targetNode.OwnerDocument)
			{
				targetNode = (XmlElement)Doc.ImportNode(targetNode, true);
			}

			beforeNode.ParentNode.InsertBefore(targetNode, beforeNode);
			
			
			if(!validate()){
				beforeNode.ParentNode.RemoveChild(targetNode);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Same import, insert and undo sequence as insertBeforeXmlElement, placing the node after
		/// afterNode.
		/// </summary>
		public bool insertAfterXmlElement(XmlElement targetNode, XmlElement afterNode){
			if(afterNode.OwnerDocument != targetNode.OwnerDocument)
			{
				targetNode = (XmlElement)Doc.ImportNode(targetNode, true);
			}

			afterNode.ParentNode.InsertAfter(targetNode, afterNode);
			
			
			if(!validate()){
				afterNode.ParentNode.RemoveChild(targetNode);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The node is appended as the last child; a foreign node is copied in first, as in the
		/// insert methods.
		/// </summary>
		public bool appendToXmlElement(XmlElement newnode, XmlElement appendTo)
		{
			if(appendTo.OwnerDocument != newnode.OwnerDocument)
			{
				newnode = (XmlElement)Doc.ImportNode(newnode, true);
			}

			appendTo.AppendChild(newnode);
			
			if(!validate()){
				appendTo.RemoveChild(newnode);
				return false;
			}
			return true;
		}
		
		//Replaces node with replace
		public bool replaceNode(XmlNode find, XmlNode replace){
			// A find node from another document is only logged, and the method carries on
			// regardless.
			if(find.OwnerDocument != Doc){
				UnityEngine.Debug.LogError("ValidatedXMLDocument.replace : (XmlNode)find does not belong to this document");
			}


			if(Doc != replace.OwnerDocument)
			{
				replace = Doc.ImportNode(replace, true);
			}

			find.ParentNode.ReplaceChild(replace, find);

			if(!validate()){
				// The undo swaps the original back into the replacement's place.
				replace.ParentNode.ReplaceChild(find, replace);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Counts every child node, text and comments included, so the index matches ChildNodes
		/// rather than element order; gives -1 for null or parentless nodes.
		/// </summary>
		public int getNodeIndex(XmlNode node){
			if(node != null && node.ParentNode != null){
				for(int i = 0; i < node.ParentNode.ChildNodes.Count; i++){
					if(node.ParentNode.ChildNodes[i] == node)
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Searches direct children only and returns the first exact name match.
		/// </summary>
		public XmlNode getChildNodeBy(XmlNode node, string name)
		{
			if(node != null)
			{
				for (int i = 0; i < node.ChildNodes.Count; i ++)
				{
					if(node.ChildNodes[i].Name == name)
						return node.ChildNodes[i];
				}
			}
			//No node found
			return null;
		}

		/// <summary>
		/// Depth-first, each parent before its descendants; the start node itself is tested only
		/// when search is omitted and Root is used. For
		/// &lt;a&gt;&lt;b&gt;&lt;b/&gt;&lt;/b&gt;&lt;/a&gt; searched for b from Root, the outer b
		/// comes first, then the inner one.
		/// </summary>
		public List<XmlNode> getNodesBy(string name, XmlNode search = null)
		{
			List<XmlNode> returnNodes = new List<XmlNode>();
			if(search == null){
				search = Root;
				if(search.Name == name)
				{
					returnNodes.Add(search);
				}
			}


			for (int i = 0; i < search.ChildNodes.Count; i ++)
			{
				if(search.ChildNodes[i].Name == name)
					returnNodes.Add(search.ChildNodes[i]);
				
				returnNodes.AddRange(getNodesBy(name, search.ChildNodes[i]));
			}
			return returnNodes;
		}

		/// <summary>
		/// Uses the same exact-name match as getXmlAttributeByName, but only a null node is
		/// guarded.
		/// </summary>
		public XmlAttribute getAttributeBy(XmlNode node, string name){
			if(node != null)
			{
				
				for (int i = 0; i < node.Attributes.Count; i ++)
				{
					if(node.Attributes[i].Name == name)
						return node.Attributes[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the current tree without validating it first.
		/// </summary>
		public void saveXML(){
			xmlDoc.Save(XmlPath);
			if(OnSave != null)
				OnSave(this);
		}

		/// <summary>
		/// The first error or warning ends validation, because ShowCompileError throws; the
		/// exception is logged and becomes false.
		/// </summary>
		public bool validate(){
			if(schemaSet != null){
				try{
					xmlDoc.Validate(ShowCompileError);
					return true;
				}
				catch(Exception e){
					UnityEngine.Debug.Log("Error Validating XMLDoc: " + e.Message);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds a skeleton file in which each global element is added as many times as its
		/// MinOccurs. XSD global declarations cannot set minOccurs, so each is added once. Because
		/// an XmlDocument holds one document element, the schema needs a single global root.
		/// </summary>
		public static void createXML(string xmlPath, string schemaPath)
		{
			XmlSchemaSet castleSchemaSet = null;
			XmlSchema castleSchema = new XmlSchema();
			// With no schema path, the empty schema has no elements and the file gets only the XML
			// declaration.
			if(schemaPath != string.Empty){
				// Open the XmlSchema.
				FileStream fs = new FileStream(schemaPath, FileMode.Open);
				// Read and compile errors throw out of createXML, since nothing here catches them.
				castleSchema = XmlSchema.Read(fs, ShowCompileError);
				
				// Resolve namespaces from the schema itself!
				castleSchema.TargetNamespace = null;
				fs.Close();
				
				// Compile it.
				castleSchemaSet = new XmlSchemaSet();
				castleSchemaSet.ValidationEventHandler +=new ValidationEventHandler(ShowCompileError);
				castleSchemaSet.Add(castleSchema);
				castleSchemaSet.Compile();
			}
			
			XmlDocument doc = new XmlDocument();
			doc.Schemas = castleSchemaSet;

			foreach(XmlSchemaElement i in castleSchema.Elements.Values)
			{
				for(int z = 0; z < i.MinOccurs; z++){
					doc.AppendChild(createNode(doc, i));
				}
			}

			doc.InsertBefore(doc.CreateXmlDeclaration("1.0", null, null), doc.DocumentElement);

			// When the target directory does not exist, nothing is written and no error is raised.
			if(Directory.Exists(Path.GetDirectoryName(xmlPath)))
				doc.Save(xmlPath);
		}

		/// <summary>
		/// Elements are created without a namespace, matching the cleared TargetNamespace.
		/// </summary>
		private static XmlElement createNode(XmlDocument doc, XmlSchemaElement element){
			XmlNode n = doc.CreateNode(XmlNodeType.Element, element.Name, string.Empty);

			XmlElement xmlElement = n as XmlElement;
			
			if(element.ElementSchemaType is XmlSchemaComplexType){
				XmlSchemaComplexType complex = element.ElementSchemaType as XmlSchemaComplexType;
				
				// Every attribute use is added, optional ones included, each with its schema
				// default.
				if( complex.AttributeUses.Count > 0)
				{
					IDictionaryEnumerator ide = complex.AttributeUses.GetEnumerator();
					
					while(ide.MoveNext())
					{
						XmlSchemaAttribute xmlConfigAttr = (XmlSchemaAttribute) ide.Value;
						xmlElement.Attributes.Append( createAttribute(doc, xmlConfigAttr) );
					}
				}
				
				if (complex.ContentTypeParticle is XmlSchemaGroupBase)
				{
					XmlSchemaGroupBase _contentGroupBase = complex.ContentTypeParticle as XmlSchemaGroupBase;
					XmlSchemaObjectCollection _searchTable = _contentGroupBase.Items;
					
					// Only direct element particles are expanded; other items in the content
					// group are skipped.
					foreach(XmlSchemaObject o in _searchTable){
						XmlSchemaElement i = o as XmlSchemaElement;
						if(i == null)
							continue;
						// Required children are built recursively: <item minOccurs="2"/> in a
						// sequence adds two item children, while minOccurs="0" adds none.
						for(int z = 0; z < i.MinOccurs; z++){
							xmlElement.AppendChild(createNode(doc, i));
						}
					}
				}
			}
			
			return xmlElement;
		}

		protected static XmlAttribute createAttribute(XmlDocument doc, XmlSchemaAttribute attrSchema)
		{
			XmlAttribute attr = doc.CreateAttribute(attrSchema.Name);
			attr.Value = attrSchema.DefaultValue;

			return attr;
		}

		/// <summary>
		/// Handles schema reading, compilation, loading and Validate; it rethrows warnings as well
		/// as errors, so every caller sees the first problem as an exception.
		/// </summary>
		private static void ShowCompileError(object sender, ValidationEventArgs e)
		{
			UnityEngine.Debug.Log(string.Format("XMLEditor Validation Error: {0} {1}", e.Message, e.Exception.Message));

			throw new SystemException(e.Message);
		}
	}
}
