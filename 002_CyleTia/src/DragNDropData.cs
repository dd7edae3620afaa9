/*
 * Serializable record for one drag-and-drop item: the dragged window, the drop target names, the
 * accepted answers, and where the item was dropped. It also carries locked and graded flags that
 * the editor hides. isCorrect grades the answer by exact name membership.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle.Serialization;

using CyleTia;
 
public class DragNDropData : iSerializable {
	private string _Name = string.Empty;
	[XmlAttribute("Name")]
	public string Name { get { return _Name; } set { _Name = value; } }
	
	string dragWindowName = string.Empty;
	[XmlElement("DragWindowName")]
	public string DragWindowName{ get{ return dragWindowName; } set{ dragWindowName = value; } }
	List<string> _dropWindowNames = new List<string>();
	[XmlArray("dropWindowNames")]
	[XmlArrayItem("name")]
	public List<string> dropWindowNames{ get{ return _dropWindowNames; } set{ _dropWindowNames = value; } }
	
	[XmlArray("correctAnswers")]
	[XmlArrayItem("correctAnswer")]
	public List<string> correctDropNames = new List<string>();
	
	private string _droppedPosition;
	public string droppedPosition{ get{ return _droppedPosition; } set{ _droppedPosition = value; } }
	private bool _locked;
	
	[XmlElement("locked")]
	[Castle.Serialization.Attribute("EditorHide")]
	public bool locked{ get{ return _locked; } set{ _locked = value; } }
	
	[Castle.Serialization.Attribute("EditorHide")]
	public bool graded;
	
	public bool isCorrect(){
		if( correctDropNames != null )
		{
			// Matching is exact and case-sensitive; a drop on any listed name counts, so several
			// targets can be correct.
			return correctDropNames.Contains(droppedPosition);
		}else{
			return false;
		}
	}
}
