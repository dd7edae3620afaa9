/*
 * Builds window hierarchies from serialized window data by looking up each node's type string in a
 * registry of creation delegates, then attaches stylers once the whole tree exists. make first
 * runs registration discovery. Next, startMake recurses depth-first: it creates each window under
 * its parent before its children and queues the node's styler lists in a shared linked list. make
 * applies those stylers only after startMake returns. A single lazily created instance holds both
 * the window and styler registries, and addMakeTypeFunction and reflective registerFactoryMethod
 * calls extend the window registry. The rest of the class parses attribute strings into vectors,
 * numbers, bools and lists, and builds key/value attribute pairs in the comma-joined text those
 * parsers split.
 */
using System;
using UnityEngine;
using CastleSetup = Castle.Serialization.CastleSetup;
using SerializationInfo = Castle.Serialization.SerializationInfo;
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// The constructor is protected, so instances come only from getFactory. All public entry
	/// points are static and reach the registries through that one shared instance.
	/// </summary>
	public class cuiFactory
    {
        /// <summary>
        /// Field separators for every split-based parser below: a comma and a tab both end a field,
        /// so "3,4" and "3\t4" parse alike. Split keeps empty fields, so "3,,4" becomes
        /// ["3","","4"].
        /// </summary>
        private static char[] delimiterChars = { ',', '\t' };

        /// <summary>
        /// Maps a data type string to the delegate that creates that window. Keys are exact,
        /// case-sensitive strings compared with the dereferenced data's Type, and a later
        /// registration under an existing key replaces the earlier delegate.
        /// </summary>
        protected Dictionary<string, MakeWindowType> makeDict = new Dictionary<string, MakeWindowType>();
        /// <summary>
        /// Every window maker receives the node's name, its raw attribute pairs, its child data and
        /// the parent window. The makers in this class ignore children, because startMake builds
        /// the child windows itself after the maker returns.
        /// </summary>
        public delegate cuiWindow MakeWindowType(String name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null);

        /// <summary>
        /// Maps a styler data type string to its maker. Within this class, entries are added only
        /// in the constructor; addMakeTypeFunction writes only to makeDict.
        /// </summary>
        protected Dictionary<string, MakeStylerType> makeStylerDict = new Dictionary<string, MakeStylerType>();
        /// <summary>
        /// The window argument is the one whose data listed this styler; make passes the window
        /// being styled, and makeStyler passes its caller's window.
        /// </summary>
        public delegate cuiStyler MakeStylerType(List<cuiAttributePair> attributes = null, cuiWindow parent = null);

        /// <summary>
        /// Registers the built-in makers. Each window key equals the class name its maker returns,
        /// and each styler key equals the styler class it constructs, so data saved with a class
        /// name maps straight back to its maker.
        /// </summary>
        protected cuiFactory()
        {
            makeDict["cuiWindow"] = makeCuiWindow;
            makeDict["cuiMovieTexturedWindow"] = makeCuiMovieTexturedWindow;
            makeDict["cuiImageSequenceWindow"] = makeCuiImageSequenceWindow;
            makeDict["cuiRadioButtonGroupLegacy"] = makeCuiRadioButtonGroupLegacy;
            makeDict["cuiRadioButtonGroup"] = makeCuiRadioButtonGroup;
            makeDict["cuiButton"] = makeCuiButton;
            makeDict["cuiRadioButton"] = makeCuiRadioButton;
            makeDict["cuiLabel"] = makeCuiLabel;
            makeDict["cuiTextArea"] = makeCuiTextArea;
            makeDict["cuiTextField"] = makeCuiTextField;
            makeDict["cuiGraphicControl"] = makeCuiGraphicControl;
            makeDict["cuiTexturedWindow"] = makeCuiTexturedWindow;
            makeDict["cuiColorWindow"] = makeCuiColorWindow;
            makeDict["cuiGameObjectWindow"] = makeCuiGameObjectWindow;
            makeDict["cuiScrollingWindow"] = makeCuiScrollingWindow;
			makeDict["cuiCameraWindow"] = makeCuiCameraWindow;
			makeDict["cuiPopupButton"] = makeCuiPopupButton;
            makeDict["cuiModalWindow"] = makeCuiModalWindow;
            makeDict["cuiAnimatedGameObjectWindow"] = makeCuiAnimatedGameObjectWindow;
            makeDict["cuiAnimatedPerspectiveGameObjectWindow"] = makeCuiAnimatedPerspectiveGameObjectWindow;
            makeDict["cuiDraggableWindow"] = makeCuiDraggableWindow;
            makeDict["cuiSnappableDraggableWindow"] = makeCuiSnappableDraggableWindow;
            makeDict["cuiWindowReference"] = makeCuiWindowReference;

            makeStylerDict["cuiStylerAnchor"] = makeStylerAnchor;
            makeStylerDict["cuiStylerAnchorTo"] = makeStylerAnchorTo;
            makeStylerDict["cuiStylerAnimation"] = makeStylerAnimation;
            makeStylerDict["cuiStylerSimpleTextSize"] = makeStylerSimpleTextSize;
            makeStylerDict["cuiStylerRelativeTo"] = makeStylerRelativeTo;
            makeStylerDict["cuiStylerScreenRelative"] = makeStylerScreenRelative;
            makeStylerDict["cuiStylerTextWidthSize"] = makeStylerTextWidthSize;
            makeStylerDict["cuiStylerAnchorVector3"] = makeStylerAnchorVector3;
            makeStylerDict["cuiStylerAnchorToGameObject"] = makeStylerAnchorToGameObject;
            makeStylerDict["cuiStylerFontFitToSize"] = makeStylerFontFitToSize;
        }

        /// <summary>
        /// Copies the styler registry into a new list on every get. Changing the returned list does
        /// not touch the registry, and the entries come in the dictionary's enumeration order.
        /// </summary>
        public IList<KeyValuePair<string, MakeStylerType>> StylerList
        {
            get
            {
                List<KeyValuePair<string, MakeStylerType>> retval = new List<KeyValuePair<string, MakeStylerType>>();
                foreach( KeyValuePair<string, MakeStylerType> pair in makeStylerDict )
                {
                    retval.Add( pair );
                }

                return retval;
            }
        }

        /// <summary>
        /// Same snapshot as StylerList, for window makers. Entries added later through
        /// addMakeTypeFunction or registerFactoryMethod appear in later gets, not in a list that
        /// was already returned.
        /// </summary>
        public IList<KeyValuePair<string, MakeWindowType>> WindowList
        {
            get
            {
                List<KeyValuePair<string, MakeWindowType>> retval = new List<KeyValuePair<string, MakeWindowType>>();
                foreach (KeyValuePair<string, MakeWindowType> pair in makeDict)
                {
                    retval.Add(pair);
                }

                return retval;
            }
        }

        /// <summary>
        /// Shared instance, created on the first getFactory call.
        /// </summary>
        protected static cuiFactory factory = null;
        /// <summary>
        /// Set after the first detectMakeTypeFunction call, so the scan of cuiWindow subclasses
        /// runs only once, even if some registerFactoryMethod calls in it threw.
        /// </summary>
        private static bool runDetected = false;
        /// <summary>
        /// Guards the wider scan of every loaded assembly in startMake. It is cleared before that
        /// scan starts, so the scan happens at most once, on the first unregistered type met.
        /// </summary>
        private static bool once = true;

        /// <summary>
        /// Creates the instance on first use, which fills both registries through the constructor.
        /// Later calls return the same object.
        /// </summary>
        public static cuiFactory getFactory()
        {
            if (factory == null)
            {
                factory = new cuiFactory();
            }

            return factory;
        }

        /// <summary>
        /// Calls a public static registerFactoryMethod on each class that
        /// SerializationInfo.InheritableClassesFrom returns for cuiWindow, so those classes can add
        /// their own makers to makeDict. An exception from one type is caught so that the remaining
        /// types are still visited. make calls this on every build, but after the first call the
        /// flag makes it do nothing.
        /// </summary>
        public static void detectMakeTypeFunction()
        {
            if (!runDetected)
            {
                List<Type> typeList = SerializationInfo.InheritableClassesFrom(typeof(cuiWindow));
                for (int i = 0; i < typeList.Count; ++i)
                {
                    Type type = typeList[i];
                    try
                    {
                        // GetMethod(string) searches public members only, so a non-public
                        // registerFactoryMethod is never found or called. If the method is
                        // overloaded, GetMethod throws AmbiguousMatchException, which the catch
                        // below absorbs and that type is skipped.
                        if (type.GetMethod("registerFactoryMethod") != null)
                        {
                            // A null target and null arguments invoke the static method with no
                            // parameters. A registerFactoryMethod that needs arguments fails to
                            // bind and lands in the catch below.
                            type.InvokeMember("registerFactoryMethod",
                                System.Reflection.BindingFlags.Public |
                                System.Reflection.BindingFlags.Static |
                                System.Reflection.BindingFlags.FlattenHierarchy |
                                System.Reflection.BindingFlags.InvokeMethod,
                                null, null, null);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            runDetected = true;
        }

        /// Add a definition for how to convert string 'type' --> objects.
        /// By default, an existing function will be overwritten
        public static void addMakeTypeFunction(String type, MakeWindowType mDelegate)
        {
            // Writes through getFactory, so a custom type can be registered before any make call.
            // Reusing a built-in key such as "cuiButton" changes the maker used for every later
            // build of that type.
            getFactory().makeDict[type] = mDelegate;
        }

        /// Parse/createrCuiWindow hierachy from DataType
        public static cuiWindow make(cuiWindowDataType windowDataType, cuiWindow parent = null)
        {
            // Registers subclass makers before the first lookup, so startMake finds them without
            // falling back to its assembly-wide scan.
            detectMakeTypeFunction();

            // Filled by startMake with (window, styler data list) pairs. A window's pair is added
            // only after its whole subtree is built, so pairs from deeper windows come first.
            LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> stylerApplyList =
                new LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>>();

            // A null windowDataType returns null and adds nothing to the list. A failure inside
            // one subtree is logged inside that call, so its sibling subtrees are still built and
            // queued.
            cuiWindow retval = startMake(windowDataType, parent, stylerApplyList);

            // Apply stylers
            LinkedListNode<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> stylerApplyNode = null;
            cuiStylerDataType stylerDataType = null;
            // Walks the pairs in the order they were added. For a root R with children A and B,
            // the stylers of A are made first, then those of B, then those of R, each window's
            // stylers in its own list order.
            for (stylerApplyNode = stylerApplyList.First; stylerApplyNode != null; stylerApplyNode = stylerApplyNode.Next)
            {
                for (int j = 0; j < stylerApplyNode.Value.Value.Count; j++)
                {
                    KeyValuePair<cuiWindow, List<cuiStylerDataType>> kvp = stylerApplyNode.Value;
                    stylerDataType = kvp.Value[j];
                    // An unknown styler type is passed over with no message, unlike makeStyler,
                    // which logs a warning. The built tree is still returned.
                    if (getFactory().makeStylerDict.ContainsKey(stylerDataType.type))
                    {
                        // The maker receives the window through setSerialAttributes. The returned
                        // styler is used here only to set its name and is not stored by the
                        // factory.
                        cuiStyler Styler = getFactory().makeStylerDict[stylerDataType.type](stylerDataType.attributes, stylerApplyNode.Value.Key);
                        // A null name leaves the styler's own name as is. makeStyler, by contrast,
                        // assigns the name even when it is null.
                        if (stylerDataType.name != null)
                        {
                            Styler.Name = stylerDataType.name;
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Recursive builder behind make, in four steps: dereference the node, create its window
        /// through makeDict, recurse into the children with the new window as their parent, then
        /// queue the node's stylers. Any exception in these steps is logged together with the list
        /// of registered type names. The method then returns whatever retval holds at that point,
        /// which is null if creation itself failed.
        /// </summary>
        protected static cuiWindow startMake(cuiWindowDataType windowDataType, cuiWindow parent, LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> stylerApplyList)
        {
            if (windowDataType == null)
            {
                return null;
            }

            // Dereference if a reference
            cuiWindowDataType dereferencedWindowDataType = windowDataType.getDereferenceDataType();
            // Stays null until a maker returns, so a failure before creation hands null back to
            // the caller.
            cuiWindow retval = null;

            try
            {
                // Fast path for a type that is already registered, whether by the constructor,
                // detectMakeTypeFunction or addMakeTypeFunction.
                if (getFactory().makeDict.ContainsKey(dereferencedWindowDataType.Type))
                {
                    // Parent is assigned again after the maker runs, so the link is in place even
                    // for a maker registered from outside that does not use its parent argument.
                    retval = getFactory().makeDict[dereferencedWindowDataType.Type](dereferencedWindowDataType.Name, dereferencedWindowDataType.attributes, dereferencedWindowDataType.children, parent);
                    retval.Parent = parent;
                }
                else
                {
                    // Fallback for a type not in makeDict. The first time one is met, every type
                    // in every loaded assembly that has a public registerFactoryMethod gets it
                    // invoked, which reaches classes outside the cuiWindow subclass list. Later
                    // unregistered types skip this scan and go straight to the retry below.
                    if (once)
                    {
                        once = false;
                        // GetAssemblies returns only the assemblies loaded at this moment. Types
                        // in an assembly loaded afterward are never scanned, because the once flag
                        // is already cleared.
                        System.Reflection.Assembly[] AssemblyList = AppDomain.CurrentDomain.GetAssemblies();
                        foreach (System.Reflection.Assembly RunTimeAssembly in AssemblyList)
                        {
                            try
                            {
                                // GetTypes can throw, for example ReflectionTypeLoadException. The
                                // catch below then skips the rest of that assembly and the loop
                                // moves on to the next one.
                                foreach (Type type in RunTimeAssembly.GetTypes())
                                {
                                    if (type != null)
                                    {
                                        if (type.GetMethod("registerFactoryMethod") != null)
                                        {
                                            type.InvokeMember("registerFactoryMethod",
                                                System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.Static |
                                                System.Reflection.BindingFlags.FlattenHierarchy |
                                                System.Reflection.BindingFlags.InvokeMethod,
                                                null, null, null);
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Could not instantiate window of Type: {0}", dereferencedWindowDataType.Type));
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }

                    // try again
                    try
                    {
                        // If the type is still unregistered, the dictionary lookup throws. The
                        // exception is passed on to the error log below, and retval stays null.
                        retval = getFactory().makeDict[dereferencedWindowDataType.Type](dereferencedWindowDataType.Name, dereferencedWindowDataType.attributes, dereferencedWindowDataType.children, parent);
                        retval.Parent = parent;
                    }
                    catch (Exception e)
                    {
                        // Rethrows to the outer catch, which logs the failure with the registered
                        // type names and returns retval.
                        throw;
                    }
                }

                // Children are built only after retval has been created and given its parent.
                // A null children list throws and ends in the error log below.
                for (int i = 0; i < dereferencedWindowDataType.children.Count; ++i)
                {
                    // Each child gets retval as its parent. Each child call catches and logs its
                    // own failures, so a broken child leaves this window and its other children in
                    // place.
                    startMake(dereferencedWindowDataType.children[i], retval, stylerApplyList);
                }

                // Have to apply Stylers after hierarchy is built because the stylers may attach
                // to things further down hierarchy
                if (dereferencedWindowDataType.stylers != null && dereferencedWindowDataType.stylers.Count > 0)
                {
                    // Appended after the children loop, so a window's entry follows every entry
                    // from its own subtree. Windows with a null or empty styler list add nothing.
                    stylerApplyList.AddLast(new KeyValuePair<cuiWindow, List<cuiStylerDataType>>(retval, dereferencedWindowDataType.stylers));
                }
            }
            catch (Exception E)
            {
                // Builds one line per registered key for the error text, for example " cuiWindow\n
                // cuiButton\n".
                string registeredTypes = string.Empty;
                foreach( string key in getFactory().makeDict.Keys )
                {
                    registeredTypes += " " + key + "\n";
                }

                // The error is logged, not rethrown, so make still returns and still applies
                // stylers to the windows that were built.
                Debug.LogError("cuiFactory Error: could not create window from data [" + dereferencedWindowDataType.Name + " type " + dereferencedWindowDataType.Type + "] \n " + E.Message + "\n" + E.StackTrace + " \n Consider using CastleSetup.detectCustomClasses*() \n\n Only Support \n" + registeredTypes + "\n" );
            }

            return retval;
        }

        /// <summary>
        /// Base maker pattern, shared by most makers below: create the window through its static
        /// factory, then pass the raw attribute pairs to setWindowDataAttributes to read. The
        /// children argument is not used here.
        /// </summary>
        public static cuiWindow makeCuiWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiWindow retval = cuiWindow.makeWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        /// <summary>
        /// Same create-then-apply pattern as makeCuiWindow. The factory receives string.Empty in
        /// its second slot and the name in its third.
        /// </summary>
        public static cuiMovieTexturedWindow makeCuiMovieTexturedWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiMovieTexturedWindow retval = cuiMovieTexturedWindow.makeMovieTexturedWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiImageSequenceWindow makeCuiImageSequenceWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            // Same pattern as makeCuiWindow, with null passed as the factory's third argument.
            cuiImageSequenceWindow retval = cuiImageSequenceWindow.makeImageSequenceWindow(parent, name, null);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        /// <summary>
        /// Uses the same create-then-apply pattern. The legacy group below takes a different path.
        /// </summary>
        public static cuiRadioButtonGroup makeCuiRadioButtonGroup(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiRadioButtonGroup retval = cuiRadioButtonGroup.makeRadioButtonGroup(parent, string.Empty, name );

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        /// <summary>
        /// Does not call setWindowDataAttributes. It first reads "Group Type", "Rows" and "Columns"
        /// to pick a layout, then applies only Pos, Size and GroupSize, and ignores every other
        /// key. The attribute list must not be null: the foreach in parseRadioButtonGroupAttributes
        /// throws on null, and startMake logs that error.
        /// </summary>
        public static cuiRadioButtonGroupLegacy makeCuiRadioButtonGroupLegacy(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            String type = null;
            int rows = 0;
            int columns = 0;

            List<dtTextInterface> radioButtonTexts = null;
            List<dtTextInterface> groupLabels = null;
            dtTextInterface optionalText = null;

            cuiRadioButtonGroupLegacy retval = null;

            parseRadioButtonGroupAttributes(attributes, out type, out rows, out columns);
            // A missing "Group Type" and an unrecognised value both end in a 2x2 grid. For
            // example, "Group Type"="Row" with Rows=3 calls makeRow with 3 and ignores Columns.
            if (type != null)
            {
                switch (type)
                {
                    case "Row":
                        retval = cuiRadioButtonGroupLegacy.makeRow(parent, rows, radioButtonTexts, optionalText, name);
                        break;
                    case "Column":
                        retval = cuiRadioButtonGroupLegacy.makeColumn(parent, columns, radioButtonTexts, optionalText, name);
                        break;
                    case "Grid":
                        // makeGrid takes columns before rows, so Rows=2 and Columns=4 give
                        // makeGrid(parent, 4, 2, ...).
                        retval = cuiRadioButtonGroupLegacy.makeGrid(parent, columns, rows, radioButtonTexts, groupLabels, name);
                        break;
                    case "MutexGrid":
                        // "MutexGrid" passes only the column count; a Rows value is parsed but not
                        // used in this case.
                        retval = cuiRadioButtonGroupLegacy.makeMutuallyExclusive(parent, columns, radioButtonTexts, groupLabels, name);
                        break;
                    default:
                        retval = cuiRadioButtonGroupLegacy.makeGrid(parent, 2, 2, radioButtonTexts, groupLabels, name);
                        break;
                }
            }
            else
            {
                retval = cuiRadioButtonGroupLegacy.makeGrid(parent, 2, 2, radioButtonTexts, groupLabels, name);
            }

            // Runs after the layout factory, so these values override whatever the layout set. If
            // a key repeats, each occurrence is applied in turn and the last one wins.
            foreach (cuiAttributePair attribute in attributes)
            {
                if (attribute.Key == "Pos")
                {
                    // Bad text gives (0,0). For example, "10" has one field, the read of the
                    // second field throws, and parsePos returns (0,0).
                    retval.Pos = parsePos(attribute.Value);
                }
                else if (attribute.Key == "Size")
                {
                    retval.Size = parseSize(attribute.Value);
                }
                else if (attribute.Key == "GroupSize")
                {
                    retval.GroupWindowSize = parseSize(attribute.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Same create-then-apply pattern, with string.Empty in the factory's second slot.
        /// </summary>
        public static cuiButton makeCuiButton(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiButton retval = cuiButton.makeButton(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiRadioButton makeCuiRadioButton(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiRadioButton retval = cuiRadioButton.makeRadioButton(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiLabel makeCuiLabel(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiLabel retval = cuiLabel.makeLabel(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiTextArea makeCuiTextArea(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiTextArea retval = cuiTextArea.makeTextArea(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiTextField makeCuiTextField(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiTextField retval = cuiTextField.makeTextField(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiGraphicControl makeCuiGraphicControl(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiGraphicControl retval = cuiGraphicControl.makeGraphicControl(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiTexturedWindow makeCuiTexturedWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiTexturedWindow retval = cuiTexturedWindow.makeTexturedWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiColorWindow makeCuiColorWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiColorWindow retval = cuiColorWindow.makeColorWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiGameObjectWindow makeCuiGameObjectWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiGameObjectWindow retval = cuiGameObjectWindow.makeGameObjectWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiScrollingWindow makeCuiScrollingWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            // Here the factory takes only the parent and the name; all other settings come from
            // the attributes.
            cuiScrollingWindow retval = cuiScrollingWindow.makeScrollingWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiCameraWindow makeCuiCameraWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiCameraWindow retval = cuiCameraWindow.makeCameraWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiPopupButton makeCuiPopupButton(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiPopupButton retval = cuiPopupButton.makePopupButton(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiModalWindow makeCuiModalWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiModalWindow retval = cuiModalWindow.makeModalWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiAnimatedGameObjectWindow makeCuiAnimatedGameObjectWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiAnimatedGameObjectWindow retval = cuiAnimatedGameObjectWindow.makeAnimatedGameObjectWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiAnimatedPerspectiveGameObjectWindow makeCuiAnimatedPerspectiveGameObjectWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            // Calls makeAnimatedGameObjectWindow on the perspective class, with the same argument
            // order as the non-perspective maker above.
            cuiAnimatedPerspectiveGameObjectWindow retval = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, string.Empty, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiDraggableWindow makeCuiDraggableWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiDraggableWindow retval = cuiDraggableWindow.makeDraggableWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiSnappableDraggableWindow makeCuiSnappableDraggableWindow(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiSnappableDraggableWindow retval = cuiSnappableDraggableWindow.makeSnappableDraggableWindow(parent, name);

            retval.setWindowDataAttributes(attributes);

            return retval;
        }

        public static cuiWindowReference makeCuiWindowReference(String name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            // Creates the reference window; any data a reference carries comes in through its
            // attributes.
            cuiWindowReference retval = cuiWindowReference.makeWindowReference(parent, name);
            retval.setWindowDataAttributes(attributes);
            return retval;
        }

        #region parser

        /// <summary>
        /// Parses the size.
        /// </summary>
        /// <returns>The size.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Castle.Units.Vector2i parseSize(String attribute)
        {
            // Delegates to parseVector2i, so it follows the same rules and returns (0,0) on bad
            // input.
            return parseVector2i(attribute);
        }

        /// <summary>
        /// Parses the pos.
        /// </summary>
        /// <returns>The pos.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Castle.Units.Vector2i parsePos(String attribute)
        {
            // Identical to parseSize: both delegate to parseVector2i.
            return parseVector2i(attribute);
        }

        /// <summary>
        /// Parses x,y => UnityEngine.Vector2
        /// </summary>
        /// <returns>The relative position.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Vector2 parseRelativePos(String attribute)
        {
            // Delegates to parseUnityVector2, which parses without a format provider and so uses
            // the current culture.
            return parseUnityVector2(attribute);
        }

        /// <summary>
        /// Parses x,y => UnityEngine.Vector2
        /// </summary>
        /// <returns>The relative size.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Vector2 parseRelativeSize(String attribute)
        {
            // Same parse as parseRelativePos.
            return parseUnityVector2(attribute);
        }

        /// <summary>
        /// Parses x,y => Castle.Units.Vector2i
        /// </summary>
        /// <returns>The vector2i.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Castle.Units.Vector2i parseVector2i(String attribute)
        {
            // The attribute must not be null, because Split runs before the try. Only the first
            // two fields are read, so "3,4,5" gives (3,4), and surrounding spaces are tolerated,
            // so "3, 4" also gives (3,4). A missing second field, non-integer text or a value
            // outside the int range all give (0,0).
            String[] splitString = attribute.Split(delimiterChars);
            int x;
            int y;
            try
            {
                x = Int32.Parse(splitString[0]);
                y = Int32.Parse(splitString[1]);
            }
            catch (Exception E)
            {
                return new Castle.Units.Vector2i(0, 0);
            }

            return new Castle.Units.Vector2i(x, y);
        }

        /// <summary>
        /// Parses x,y => Castle.Units.Vector2f
        /// </summary>
        /// <returns>The vector2f.</returns>
        /// <param name="attribute">Format x,y </param>
        public static Castle.Units.Vector2f parseVector2f(String attribute)
        {
            // Float version of parseVector2i: two leading fields, parsed without a format
            // provider, with (0,0) returned on any failure. "1.5,2" gives (1.5,2) in a culture
            // whose decimal mark is a point.
            String[] splitString = attribute.Split(delimiterChars);
            float x;
            float y;
            try
            {
                x = Single.Parse(splitString[0]);
                y = Single.Parse(splitString[1]);
            }
            catch (Exception E)
            {
                return new Castle.Units.Vector2f(0, 0);
            }

            return new Castle.Units.Vector2f(x, y);
        }

        /// <summary>
        /// Parses the 3f. Return true if a valid 3f, else false
        /// </summary>
        /// <returns><c>true</c>, if 3f was parsed, <c>false</c> otherwise.</returns>
        /// <param name="attribute">Attribute.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">The z coordinate.</param>
        public static bool parse3f(String attribute, out float x, out float y, out float z)
        {
            // The outputs are zeroed first and filled one at a time, so a failure can leave
            // partial values. For example, "1,2,x" returns false with x=1, y=2 and z=0.
            x = 0;
            y = 0;
            z = 0;

            String[] splitString = attribute.Split(delimiterChars);
            try
            {
                x = Single.Parse(splitString[0]);
                y = Single.Parse(splitString[1]);
                z = Single.Parse(splitString[2]);
            }
            catch (Exception E)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses x,y => UnityEngine.Vector2
        /// </summary>
        /// <returns>UnityVector2.</returns>
        /// <param name="attribute">Format x,y </param>
        public static UnityEngine.Vector2 parseUnityVector2(String attribute)
        {
            // Same two-field rule as parseVector2f but returns a UnityEngine.Vector2, with (0,0)
            // on failure.
            String[] splitString = attribute.Split(delimiterChars);
            float x;
            float y;
            try
            {
                x = Single.Parse(splitString[0]);
                y = Single.Parse(splitString[1]);
            }
            catch (Exception E)
            {
                return new UnityEngine.Vector2(0, 0);
            }

            return new UnityEngine.Vector2(x, y);
        }


        /// <summary>
        /// Parses x,y,z => UnityEngine.Vector3
        /// </summary>
        /// <returns>UnityEngine.Vector3.</returns>
        /// <param name="attribute">Format x,y,z</param>
        public static UnityEngine.Vector3 parseUnityVector3(String attribute)
        {
            // Unlike the other parsers, this one logs a failure before returning (0,0,0). Its
            // writers use invariant float formatting, so it reads the same way.
            String[] splitString = attribute.Split(delimiterChars);
            float x;
            float y;
            float z;
            try
            {
                // Reads exactly the first three fields; a fourth is ignored. For "1,2" the missing
                // third field throws, the failure is logged, and the result is (0,0,0).
                x = Single.Parse(splitString[0], System.Globalization.CultureInfo.InvariantCulture);
                y = Single.Parse(splitString[1], System.Globalization.CultureInfo.InvariantCulture);
                z = Single.Parse(splitString[2], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception E)
            {
                UnityEngine.Debug.Log("UnityVector3 cannot be parsed, format error, returned as default (0,0,0) \nException message: " + E.Message);
                return new UnityEngine.Vector3(0, 0, 0);
            }

            return new UnityEngine.Vector3(x, y, z);
        }

        /// <summary>
        /// Parses the float.
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="attribute">Format float </param>
        public static float parseFloat(String attribute)
        {
            // Splits before parsing, so only the text before the first comma or tab counts:
            // "2.5,9" gives 2.5. A failure returns 0, which looks the same as a real "0".
            String[] splitString = attribute.Split(delimiterChars);
            float x;
            try
            {
                x = Single.Parse(splitString[0]);
            }
            catch (Exception E)
            {
                return 0;
            }

            return x;
        }

        /// <summary>
        /// Parses the int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="attribute">Format Int 123</param>
        public static int parseInt(String attribute)
        {
            // Does not split, unlike parseFloat, so "3,4" fails as a whole and returns 0.
            // Int32.Parse tolerates surrounding whitespace, so " 7 " gives 7.
            int x;
            try
            {
                x = Int32.Parse(attribute);
            }
            catch (Exception E)
            {
                return 0;
            }

            return x;
        }

        /// <summary>
        /// Parses the bool.
        /// </summary>
        /// <returns><c>true</c>, if bool was parsed, <c>false</c> otherwise.</returns>
        /// <param name="attribute">Format "true" or "yes", case insensitive</param>
        public static bool parseBool(String attribute)
        {
            // Accepts both the "Yes"/"No" text that boolValue writes and the "True"/"False" that
            // bool.ToString writes. Any other text, including "1", "y" and an empty string, gives
            // false; a null attribute throws.
            if (attribute.Equals("true", StringComparison.OrdinalIgnoreCase) || attribute.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parse comma separated string list e.g. GREEN,RED 
        /// </summary>
        public static List<String> parseStringList(String attribute)
        {
            List<String> strings = new List<string>();
            // Keeps empty entries and splits on tabs as well as commas. For example, "A,,B" gives
            // ["A","","B"], and an empty string gives one empty entry.
            String[] splitString = attribute.Split(delimiterChars);
            foreach (String s in splitString)
            {
                strings.Add(s);
            }

            return strings;
        }


        public static dtFontInterface parseFont(string attribute)
        {
            // Looks the font up by the attribute text. On a miss, the same text goes to
            // dtFont.makeFont.
            dtFontInterface font = dtManager.getDTManager().getFont(attribute);
            if (font == null)
            {
                // get a default dt font that may be set dynamically later
                font = dtFont.makeFont(dtManager.getDTManager(), attribute);
            }

            return font;
        }

        /// <summary>
        /// The outputs start as null, 0 and 0 and are overwritten by each matching key, so the last
        /// occurrence of a repeated key wins. Keys must match exactly, including the space in
        /// "Group Type"; makeGroupTypeAttr, makeColumnsAttr and makeRowAttr write these same keys.
        /// </summary>
        public static void parseRadioButtonGroupAttributes(List<cuiAttributePair> attributes, out String type, out int rows, out int columns)
        {
            type = null;
            rows = 0;
            columns = 0;

            foreach (cuiAttributePair attribute in attributes)
            {
                switch (attribute.Key)
                {
                    case "Group Type":
                        type = attribute.Value;
                        break;

                    case "Columns":
                        columns = parseInt(attribute.Value);
                        break;

                    case "Rows":
                        rows = parseInt(attribute.Value);
                        break;
                }
            }
        }
        #endregion

        #region make Attribute
        public static cuiAttributePair makeScrollSizeAttr(Castle.Units.Vector2i size)
        {
            // The value comes from makeVector2i, so (640,480) becomes "640,480", which
            // parseVector2i reads back as (640,480).
            return new cuiAttributePair("ScrollSize", makeVector2i(size));
        }

        public static cuiAttributePair makeScrollPosAttr(Castle.Units.Vector2i pos)
        {
            return new cuiAttributePair("ScrollPos", makeVector2i(pos));
        }

        public static cuiAttributePair makeSizeAttr(Castle.Units.Vector2i size)
        {
            return new cuiAttributePair("Size", makeVector2i(size));
        }

        public static cuiAttributePair makePosAttr(Castle.Units.Vector2i pos)
        {
            // Builds the same "x,y" text as makeVector2i inline, so a position of (5,-3) becomes
            // "5,-3".
            return new cuiAttributePair("Pos", pos.x + "," + pos.y);
        }

        public static cuiAttributePair makeRelativeSizeAttr(Castle.Units.Vector2f size)
        {
            // The floats are turned into text with the current culture's formatting, the same
            // culture the provider-less float parsers above read with.
            return new cuiAttributePair("RelativeSize", size.x + "," + size.y);

        }

        public static cuiAttributePair makeRelativePosAttr(Castle.Units.Vector2f pos)
        {
            return new cuiAttributePair("RelativePos", makeVector2f(pos));
        }

        public static cuiAttributePair makeRotationAttr(float rot)
        {
            return new cuiAttributePair("Rotation", rot.ToString());
        }

        // Wrapper helpers to reduce code inside the Pair constructor

        public static String makeVector2i(Castle.Units.Vector2i pos)
        {
            // Integers carry no decimal mark, so the comma join always splits back cleanly:
            // (12,34) gives "12,34".
            String x = pos.x + "," + pos.y;
            return x;
        }

        public static String makeVector2f(Castle.Units.Vector2f pos)
        {
            // Reading this back with parseVector2f splits on commas, so each float's text must not
            // itself contain a comma.
            String x = pos.x + "," + pos.y;
            return x;
        }


        public static cuiAttributePair makeAutoScrollSizeAttr(bool auto)
        {
            // Writes "Yes" or "No" through boolValue; parseBool reads these back as true and
            // false.
            string boolVal = boolValue(auto);

            return new cuiAttributePair("AutoScrollSize", boolVal);
        }

        public static cuiAttributePair makeDescendantPriorityOverrideAttr(bool priorityOverride)
        {
            string boolVal = boolValue(priorityOverride);

            return new cuiAttributePair("DescendantPriorityOverride", boolVal);
        }

        public static cuiAttributePair makeAttr(string key, Castle.Units.Vector2i v)
        {
            // Same "x,y" text as makeVector2i, under any key.
            return new cuiAttributePair(key, v.x + "," + v.y);
        }

        public static cuiAttributePair makeAttr(string key, Castle.Units.Vector2f v)
        {
            return new cuiAttributePair(key, v.x + "," + v.y);
        }

        public static cuiAttributePair makeAttr(string key, string text)
        {
            return new cuiAttributePair(key, text);
        }

        public static cuiAttributePair makeAttr(string key, float x, float y, float z)
        {
            // (1,2,3) becomes "1,2,3", the three-field form that parse3f and parseUnityVector3
            // read.
            return new cuiAttributePair(key, x + "," + y + "," + z);
        }

        public static cuiAttributePair makeAttr(string key, bool val)
        {
            // bool.ToString writes "True" or "False", not the "Yes"/"No" that boolValue writes;
            // parseBool accepts both.
            return new cuiAttributePair(key, val.ToString());
        }

        public static cuiAttributePair makeAttr(string key, float val)
        {
            return new cuiAttributePair(key, val.ToString());
        }

        public static cuiAttributePair makeAttr(string key, int val)
        {
            return new cuiAttributePair(key, val.ToString());
        }

        public static cuiAttributePair makeBackgroundAttr(cuiGraphicControl background)
        {
            // Stores only the control's ResourcePath, so background must not be null.
            return new cuiAttributePair("Background", background.ResourcePath);
        }

        public static cuiAttributePair makeShowAttr(bool show)
        {
            string boolVal = boolValue(show);

            return new cuiAttributePair("Show", boolVal);
        }

        public static cuiAttributePair makeFrameListAttr(List<cuiTexturedWindow> sequence)
        {
            String sequenceString = String.Empty;
            // Joins texture paths with commas and no trailing comma: "a", "b" and "c" give
            // "a,b,c", and an empty list gives "". A path that contains a comma would split into
            // extra entries when read back with parseStringList.
            for (int i = 0, count = sequence.Count; i < count; i++)
            {
                sequenceString += sequence[i].TexturePath;
                if (i != count - 1)
                {
                    sequenceString += ",";
                }
            }

            return new cuiAttributePair("FrameList", sequenceString);

        }

        public static cuiAttributePair makeListAttr(string key, List<string> sequence)
        {
            String sequenceString = String.Empty;
            // Same join for plain strings: ["RED","GREEN"] gives "RED,GREEN", which
            // parseStringList splits back into the same two entries.
            for (int i = 0, count = sequence.Count; i < count; i++)
            {
                sequenceString += sequence[i];
                if (i != count - 1)
                {
                    sequenceString += ",";
                }
            }

            return new cuiAttributePair(key, sequenceString);
        }

        public static cuiAttributePair makeFramerateAttr(float frameRate)
        {
            return new cuiAttributePair("FrameRate", frameRate.ToString());
        }

        public static cuiAttributePair makeTexturePathAttr(string path)
        {
            return new cuiAttributePair("TexturePath", path);
        }

        public static cuiAttributePair makeResourcePathAttr(string path)
        {
            return new cuiAttributePair("ResourcePath", path);
        }

        public static cuiAttributePair makeFitStyleAttr(String style)
        {
            return new cuiAttributePair("FitStyle", style);
        }

        public static cuiAttributePair makePrefabPathAttr(string path)
        {
            return new cuiAttributePair("PrefabPath", path);
        }

        public static cuiAttributePair makeAlignHorizontalAttr(String style)
        {
            return new cuiAttributePair("AlignHorz", style);
        }

        public static cuiAttributePair makeAlignVerticalAttr(String style)
        {
            return new cuiAttributePair("AlignVert", style);
        }

        public static cuiAttributePair makeLoopAttr(bool loop)
        {
            string boolVal = boolValue(loop);

            return new cuiAttributePair("Loop", boolVal);
        }

        public static cuiAttributePair makeAnimationStateAttr(String state)
        {
            return new cuiAttributePair("AnimationState", state);
        }

        public static cuiAttributePair makeTextAttr(string text)
        {
            return new cuiAttributePair("Text", text);
        }

        public static cuiAttributePair makeDTTextAttr(dtTextInterface text)
        {
            // Stores the text object's UID, not its content, so text must not be null.
            return new cuiAttributePair("dtText", text.getUID());
        }

        public static cuiAttributePair makeFontAttr(dtFontInterface font)
        {
            // Stores the font by its UID, so font must not be null.
            return new cuiAttributePair("Font", font.getUID());
        }

        public static List<cuiAttributePair> makeButtonTextureList(cuiButton button)
        {
            List<cuiAttributePair> attributes = new List<cuiAttributePair>();
            // Visits every ButtonState value in enum order. A state without a texture adds no
            // pair; every other state adds a pair keyed by the state's enum name, holding that
            // texture's ResourcePath.
            foreach (cuiButton.ButtonState state in Enum.GetValues(typeof(cuiButton.ButtonState)))
            {
                if (button.getTexture(state) != null)
                    attributes.Add(new cuiAttributePair(state.ToString(), button.getTexture(state).ResourcePath));
            }

            return attributes;
        }

        public static cuiAttributePair makeButtonStateAttr(cuiButton.ButtonState state)
        {
            // The value is the enum member name from ToString; a value with no named member is
            // written as its number.
            return new cuiAttributePair("State", state.ToString());
        }

        public static cuiAttributePair makeReadOnlyAttr(bool readOnly)
        {
            return new cuiAttributePair("ReadOnly", readOnly.ToString());
        }

        public static cuiAttributePair makeShowValueLabelAttr(bool showValueLable)
        {
            return new cuiAttributePair("ShowValueLabel", showValueLable.ToString());
        }

        public static cuiAttributePair makeGroupTypeAttr(String groupType)
        {
            // The key includes a space and must match the "Group Type" case in
            // parseRadioButtonGroupAttributes exactly.
            return new cuiAttributePair("Group Type", groupType);
        }

        public static cuiAttributePair makeColumnsAttr(int columns)
        {
            // parseRadioButtonGroupAttributes reads this back through parseInt.
            return new cuiAttributePair("Columns", columns.ToString());
        }

        public static cuiAttributePair makeRowAttr(int rows)
        {
            return new cuiAttributePair("Rows", rows.ToString());
        }

        public static cuiAttributePair makeGroupSizeAttr(Castle.Units.Vector2i groupSize)
        {
            // Same "x,y" format that the legacy group maker reads through parseSize.
            return new cuiAttributePair("GroupSize", groupSize.x + "," + groupSize.y);
        }

        public static cuiAttributePair makeAutoPlayAttr(bool autoPlay)
        {
            return new cuiAttributePair("AutoPlay", autoPlay.ToString());
        }

        public static cuiAttributePair makeSpeedMagnitudeAttr(float speed)
        {
            return new cuiAttributePair("SpeedMagnitude", speed.ToString());
        }

        public static cuiAttributePair makePlayDelayMSAttr(float delay)
        {
            return new cuiAttributePair("PlayDelayMS", delay.ToString());
        }

        public static cuiAttributePair makeTurnableAttr(bool turnable)
        {
            return new cuiAttributePair("Turnable", turnable.ToString());
        }

        public static cuiAttributePair makeScalableAttr(bool scalable)
        {
            return new cuiAttributePair("Scalable", scalable.ToString());
        }

        #endregion

        #region Styler

        /// <summary>
        /// Writes "Yes" or "No" where bool.ToString would write "True" or "False"; parseBool reads
        /// both forms.
        /// </summary>
        private static string boolValue(bool boolToString)
        {
            string boolValue;
            if (boolToString)
            {
                boolValue = "Yes";
            }
            else
            {
                boolValue = "No";
            }

            return boolValue;
        }

        /// <summary>
        /// Creates a cui styler.
        /// </summary>
        /// <param name="stylerDT">The styler data</param>
        /// <param name="window">Window to apply the styler to.</param>
        public static void makeStyler(cuiStylerDataType stylerDT, cuiWindow window)
        {
            // Builds one styler outside make. An unknown type throws KeyNotFoundException from the
            // lookup; that error, or a failure inside the maker, is logged as a warning naming the
            // type, and no exception reaches the caller. The name is assigned even when it is
            // null, unlike in make.
            try
            {
                cuiStyler styler = getFactory().makeStylerDict[stylerDT.type](stylerDT.attributes, window);
                styler.Name = stylerDT.name;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(String.Format("cuiFactory.makeStyler could not make styler [{0}] Exception {1}", stylerDT.type, e.Message));
            }

        }

        public static cuiStyler makeStylerAnchor(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Styler maker pattern: construct the styler, replace a null attribute list with an
            // empty one, then pass the attributes and the window through the cuiStylerSerializable
            // interface. The cast throws InvalidCastException if the styler class does not
            // implement that interface.
            cuiStyler styler = new cuiStylerAnchor();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerAnchorVector3(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same construct, default and setSerialAttributes sequence as makeStylerAnchor.
            cuiStyler styler = new cuiStylerAnchorVector3();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerAnchorToGameObject(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor, for the game-object anchor styler.
            cuiStyler styler = new cuiStylerAnchorToGameObject();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerAnchorTo(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor.
            cuiStyler styler = new cuiStylerAnchorTo();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerAnimation(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor, for the animation styler.
            cuiStyler styler = new cuiStylerAnimation();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerRelativeTo(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor.
            cuiStyler styler = new cuiStylerRelativeTo();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerScreenRelative(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            cuiStyler styler = new cuiStylerScreenRelative();
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        public static cuiStyler makeStylerTextWidthSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor, for the text-width styler.
            cuiStyler styler = new cuiStylerTextWidthSize();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }
        
        public static cuiStyler makeStylerFontFitToSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor, for the font-fit styler.
            cuiStyler styler = new cuiStylerFontFitToSize();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);
        
            return styler;
        }
        

        public static cuiStyler makeStylerSimpleTextSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null)
        {
            // Same sequence as makeStylerAnchor, for the simple text-size styler.
            cuiStyler styler = new cuiStylerSimpleTextSize();
            if (attributes == null)
            {
                attributes = new List<cuiAttributePair>();
            }
            ((cuiStylerSerializable)styler).setSerialAttributes(attributes, relativeTo);

            return styler;
        }

        #endregion
    }
}
