/*
 * Serializable drag-and-drop item in which windows are identified by WindowPath rather than by
 * plain name. Grading is looser: a drop counts when any accepted path's text contains
 * droppedPosition, not only when it equals it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle.Generics;
using Castle.Serialization;

using CyleTia;
 
public class DragNDropData_v2 : iSerializable {
	private string _Name = string.Empty;
	[XmlAttribute("Name")]
	public string Name { get { return _Name; } set { _Name = value; } }
	
	WindowPath dragWindowPath = (WindowPath)string.Empty;
	[XmlElement("DragWindowPath")]
	public WindowPath DragWindowPath{ get{ return dragWindowPath; } set{ dragWindowPath = value; } }
	[XmlArray("dropWindowPaths")]
	[XmlArrayItem("Path")]
	public List<WindowPath> dropWindowPaths = new List<WindowPath>();
	
	[XmlArray("correctAnswers")]
	[XmlArrayItem("correctAnswer")]
	public List<WindowPath> correctDropPaths = new List<WindowPath>();
	
	private string _droppedPosition;
	public string droppedPosition{ get{ return _droppedPosition; } set{ _droppedPosition = value; } }
	private bool _locked;
	
	[XmlElement("locked")]
	[Castle.Serialization.Attribute("EditorHide")]
	public bool locked{ get{ return _locked; } set{ _locked = value; } }
	
	[Castle.Serialization.Attribute("EditorHide")]
	public bool graded;
	
	public bool isCorrect(){
		if( correctDropPaths != null )
		{
			for( int i = 0; i < correctDropPaths.Count; i++ )
			{
				// A substring test, so "Drop1" matches an accepted path such as "Page/Drop1"; the
				// first hit returns true, and an empty list gives false.
				if( correctDropPaths[i].str.Contains(droppedPosition) )
				{
					return true;
				}
			}
			return false;
		}else{
			return false;
		}
	}
}
