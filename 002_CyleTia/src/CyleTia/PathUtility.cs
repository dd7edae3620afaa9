using Castle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Castle.Generics;

namespace CyleTia
{
	public class PathUtility
	{
		public static object getObject(ObjectPath objectPath, iUnitModel unit)
		{
			if (objectPath == null || (string)objectPath == string.Empty)
			{
				return null;
			}
			
			try
			{
				string[] objPathSteps = ((string)objectPath).Split(Castle.Generics.ObjectPath.DelimList);
				
				// currUnit is the cursor that page steps move. Widget, block and window steps look
				// inside whatever unit the latest page step chose.
				iUnitModel currUnit = unit;
				cuiWindow currWindow = unit.TopWindow;
				Widget currWidget = null;
				BlockCondition currBlock = null;
				ModuleData currData = null;
				
				object root = null;
				string step = string.Empty;			
				
				for (int i=0; i < objPathSteps.Length; i++)
				{
					step = objPathSteps[i];
					
					// This branch sits outside the else-if chain below, but its prefix matches
					// none of them. The module found here becomes the result only; currUnit is
					// left alone, so a later page step still searches currUnit.Module. If no
					// module matches, the result keeps its previous value.
					if (step.StartsWith("module://"))
					{
						string moduleUID = step.Substring("module://".Length);
						if (unit.Module != null && moduleUID == unit.Module.UID)
						{
							root = unit.Module;
						}
						else if(unit.Module != null && unit.Module.Project != null)
						{
								Module foundModule = unit.Module.Project.Module.Find(module => module.ModuleModel.UID == moduleUID);
								if (foundModule != null)
								{
									root = foundModule.ModuleModel;
								}
						}
						else if(unit.Module == null)
						{
							UnityEngine.Debug.LogError("unit.Module is null. Cannot find module for path: " + (string)objectPath);
						}
						else if(unit.Module.Project == null)
						{
							UnityEngine.Debug.Log("unit.Module.Project is null. Cannot find module for path: " + (string)objectPath);
						}
					}

					if (step.StartsWith("sim://"))
					{
						// The cast to UnitModel throws for other iUnitModel types, which ends up
						// in the catch and gives null.
						root = global::CyleTia.Sim.SimManager.getSimByName(step.Substring("sim://".Length), ((UnitModel)unit).Module);
					}					
					else if (step.StartsWith("page://"))
					{
						// The out argument overwrites currUnit, and the bool result is ignored.
						// Only the result is unwrapped from PageFileInfo; currUnit stays the
						// PageFileInfo for later steps.
						currUnit.Module.tryGetUnit(step.Substring("page://".Length), out currUnit);
						root = currUnit;

						if (root is PageFileInfo)
						{
							root = ((PageFileInfo)root).Page;
						}
					}
					else if (step.StartsWith("widget://"))
					{
						currWidget = currUnit.getWidgetByUID(step.Substring("widget://".Length));
						root = currWidget;
					}
					else if (step.StartsWith("block://"))
					{
						currBlock = currUnit.getBlockByUID(step.Substring("block://".Length));
						root = currBlock;
					}
					else if (step.StartsWith("data://"))
					{
						// Looks in the starting unit's module, not in currUnit's. It tries the UID
						// first, then the same text as a name.
						currData = unit.Module.getModuleDataByUID(step.Substring("data://".Length));

						if (currData == null) // fall back to getModuleDataByName
						{
							currData = unit.Module.getModuleDataByName(step.Substring("data://".Length));
						}

						root = currData;
					}
					else if (step.StartsWith("member://"))
					{
						// Looks for a public member by exact name and prefers a property over a
						// field. If neither exists, a warning is logged and the result is left
						// unchanged. A null result throws here and is caught below.
						string memberName = step.Substring("member://".Length);
						PropertyInfo prop = root.GetType().GetProperty(memberName);
						FieldInfo field = root.GetType().GetField(memberName);
						if (prop != null)
						{
							root = prop.GetValue(root, null);
						}
						else if (field != null)
						{
							root = field.GetValue(root);
						}
						else
						{
							UnityEngine.Debug.LogWarning(root.GetType().ToString() + " does not have an object member called: " + memberName
								+ " observedEventPath: " + (string)objectPath);
						}
					}
					else if (step.StartsWith("memberItem://"))
					{
						// Applies only when the current result is an IList. It takes the first
						// item that implements iGloballyUniqueID and has an equal UID, and no
						// match sets the result to null. A result that is not a list is left as it
						// was.
						string memberItemUID = step.Substring("memberItem://".Length);
						object memberItem = null;
						if (root is IList)
						{
							IList rootItems = (IList)root;
							for (int itemIdx = 0; itemIdx < rootItems.Count; itemIdx++)
							{
								if (rootItems[itemIdx] is iGloballyUniqueID && ((iGloballyUniqueID)rootItems[itemIdx]).UID == memberItemUID)
								{
									memberItem = ((iGloballyUniqueID)rootItems[itemIdx]);
									break;
								}
							}
							root = memberItem;
						}

					}
					else if (step.StartsWith("window://"))
					{
						// Window paths are resolved from the parent of the unit's top window.
						// Without that parent the whole lookup stops and returns null.
						if (currUnit.TopWindow.Parent == null)
						{
							UnityEngine.Debug.LogWarning("PathUtility.getObject could not get path to object (null TopWindow.parent): " + (string)objectPath);
							return null;
						} 
						else 
						{
							currWindow = currUnit.TopWindow.Parent.getWindowByPath(step.Substring("window://".Length), true, false);
							root = currWindow;
						}
					}
				}
												
				return root;
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.LogError(objectPath.str + ": " + ex.Message + "\n" + ex.StackTrace);
				return null;
			}
		}

		public static object getObject(ObjectPath objectPath, ModuleData unit){ // in case the module data is not connected to a module

			if (objectPath == null || (string)objectPath == string.Empty)
			{
				return null;
			}
			
			try
			{
				string[] objPathSteps = ((string)objectPath).Split(Castle.Generics.ObjectPath.DelimList);
				
				ModuleData currData = null;
				
				object root = null;
				string step = string.Empty;			
				
				for (int i=0; i < objPathSteps.Length; i++)
				{
					step = objPathSteps[i];
										
					if (step.StartsWith("data://"))
					{
						currData = ((CyleTia.Case.Case_v2)CyleTia.Case.CaseStudyController.inst[0].CaseStudy).Data.Find(md => md.UID == step.Substring("data://".Length));
						
						if (currData == null)
						{
							currData = ((CyleTia.Case.Case_v2)CyleTia.Case.CaseStudyController.inst[0].CaseStudy).Data.Find(md => md.UID == step.Substring("data://".Length));
						}
						
						root = currData;
					}
				}
				
				return root;
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.LogError(objectPath.str + ": " + ex.Message + "\n" + ex.StackTrace);
				return null;
			}



		}

		public static ObjectPath getPath(cuiWindow from, cuiWindow to)
		{
			ObjectPath aPath = ((ObjectPath)("window://" + from.getPathToAnyRelative(to)));
			return aPath;
		}

		public static ObjectPath getPath(ModuleModel moduleModel, iPage page)
		{
			ObjectPath aPath = (ObjectPath)("module://" + moduleModel.UID + "#page://" + page.UID);
			return aPath;
		}
		
		public static ObjectPath getPath(Page page)
		{
			ObjectPath aPath = (ObjectPath)("page://" + page.UID);
			return aPath;
		}

		public static ObjectPath getPath(ModuleData data)
		{
			ObjectPath aPath = (ObjectPath)("data://" + data.UID);
			return aPath;
		}

		public static ObjectPath getPath(Page page, Widget widget)
		{
			ObjectPath aPath = (ObjectPath)("page://" + page.UID + "#widget://" + widget.UID);
			return aPath;
		}

		public static ObjectPath getPath(Widget widget)
		{
			ObjectPath aPath = (ObjectPath)("widget://" + widget.UID);
			return aPath;
		}
				
		public static ObjectPath getPath(ModuleModel moduleModel)
		{
			ObjectPath aPath = (ObjectPath)("module://" + moduleModel.UID);
			return aPath;
		}

		public static ObjectPath getPath(ModuleModel moduleModel, string memberName)
		{
			ObjectPath aPath = (ObjectPath)("module://" + moduleModel.UID + "#member://" + memberName);
			return aPath;
		}
		
		/// <summary>
		/// A memberItem step only resolves if the named member holds an IList of items that expose
		/// UID.
		/// </summary>
		public static ObjectPath getPath(ModuleModel moduleModel, string memberName, string memberItemID)
		{
			ObjectPath aPath = (ObjectPath)("module://" + moduleModel.UID + "#member://" + memberName + "#memberItem://" + memberItemID);
			return aPath;
		}

		public static ObjectPath getPath(Page page, string memberName)
		{
			ObjectPath aPath = (ObjectPath)("page://" + page.UID + "#member://" + memberName);
			return aPath;
		}

		public static ObjectPath getPath(Page page, string memberName, string memberItemID)
		{
			ObjectPath aPath = (ObjectPath)("page://" + page.UID + "#member://" + memberName + "#memberItem://" + memberItemID);
			return aPath;
		}

		public static ObjectPath getPath(Widget widget, string memberName)
		{
			ObjectPath aPath = (ObjectPath)("widget://" + widget.UID + "#member://" + memberName);
			return aPath;
		}
		
		public static ObjectPath getPath(Widget widget, string memberName, string memberItemID)
		{
			ObjectPath aPath = (ObjectPath)("widget://" + widget.UID + "#member://" + memberName + "#memberItem://" + memberItemID);
			return aPath;
		}
		
		public static string getObservedEventPath(Page page, Widget widget, string eventMemberName)
		{
			string aPath = "page://" + page.UID + "#widget://" + widget.UID + "#event://" + eventMemberName;
			return aPath;
		}

		public static string getObservedEventPath(Page page, string eventMemberName)
		{
			string aPath = "page://" + page.UID + "#event://" + eventMemberName;
			return aPath;
		}
				
		public static string getObservedEventPath(ModuleModel moduleModel, string eventMemberName)
		{
			string aPath = "module://" + moduleModel.UID + "#event://" + eventMemberName;
			return aPath;
		}
		
		public static string getObservedEventPath(Widget widget, string eventMemberName)
		{
			string aPath = "widget://" + widget.UID + "#event://" + eventMemberName;
			return aPath;
		}
		
		public static string getObservedEventPath(Page page, string memberName, string eventMemberName)
		{
			string aPath = "page://" + page.UID + "#member://" + memberName + "#event://" + eventMemberName;
			return aPath;
		}

		public static string getObservedEventPath(Page page, string memberName, string memberItemID, string eventMemberName)
		{
			string aPath = "page://" + page.UID + "#member://" + memberName + "#memberItem://" + memberItemID + "#event://" + eventMemberName;
			return aPath;
		}
		
		public static string getObservedEventPath(Widget widget, string memberName, string eventMemberName)
		{
			string aPath = "widget://" + widget.UID + "#member://" + memberName + "#event://" + eventMemberName;
			return aPath;
		}

		public static string getObservedEventPath(Widget widget, string memberName, string memberItemID, string eventMemberName)
		{
			string aPath = "widget://" + widget.UID + "#member://" + memberName + "#memberItem://" + memberItemID + "#event://" + eventMemberName;
			return aPath;
		}


		
		public static string getObservedEventPath(BlockCondition block, string eventMemberName)
		{
			string aPath = "block://" + block.UID + "#event://" + eventMemberName;
			return aPath;
		}
		
		public static ObservableEventBase getEvent(string observedEventPath, iUnitModel unit)
		{
			if (observedEventPath == null || observedEventPath == string.Empty || !observedEventPath.Contains("://"))
			{
				return null;
			}
			
			ObservableEventBase aEvent = null;
			if (observedEventPath.StartsWith("simclickable://"))
			{
				aEvent = SimClickable.OnSimActionEvent;
				return aEvent;
			}


			string[] objPathSteps = observedEventPath.Split('#');//Will need to change this char if we ever want a member name with a '#' in it
			object root = getObject((ObjectPath)observedEventPath, unit);
			
			string eventMemberName = string.Empty;
			int eventItemIndex = -1;
			for (int i = objPathSteps.Length-1; i >= 0; i--)
			{
				if (objPathSteps[i].StartsWith("event://"))
				{
					eventMemberName = objPathSteps[i].Substring("event://".Length);
					if (i != objPathSteps.Length-1)
					{
						eventItemIndex = Convert.ToInt32(objPathSteps[i+1]);
					}
					break;
				}
			}
			
			if (root != null)
			{
				// A property is preferred over a field. Without an index, a property is only read
				// if its type does not implement IList. A list-typed property with no index leaves
				// the result null and logs nothing.
				PropertyInfo prop = root.GetType().GetProperty(eventMemberName);
				FieldInfo field = root.GetType().GetField(eventMemberName);
				if (prop != null)
				{
					if (eventItemIndex != -1)
					{
						IList list = (IList)prop.GetValue(root, null);
						aEvent = (ObservableEventBase)list[eventItemIndex];
					}
					else if (prop.PropertyType.GetInterface("IList") == null)
					{
						aEvent = (ObservableEventBase)prop.GetValue(root, null);
					}
				}
				else if (field != null)
				{
					if (eventItemIndex != -1)
					{
						IList list = (IList)field.GetValue(root);
						aEvent = (ObservableEventBase)list[eventItemIndex];
					}
					else
					{
						// Unlike the property branch, a field is cast directly with no IList
						// check.
						aEvent = (ObservableEventBase)field.GetValue(root);
					}
				}
				else
				{
					UnityEngine.Debug.LogWarning(root.GetType().ToString() + " does not have an observable event called: " + eventMemberName
						+ " observedEventPath: " + observedEventPath);
				}
			}
			else
			{
				UnityEngine.Debug.LogError("CyleTia.PathUtility.getEvent could not complete path to object: " + observedEventPath);
			}
			
			return aEvent;
		}
	}
}
