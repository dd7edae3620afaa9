/*
 * A test harness for showing one case page on screen. Start sizes the viewport to the screen,
 * builds a SimpleCaseStudyView and loads the case from the current project's case modules. Update
 * counts frames down and calls openPage once, which shows the page picked by Section and Page and
 * starts its blocks. The OnGUI buttons write the case to Temp/case.xml and read it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Castle.Generics;
using Castle.Utilities;
using CyleTia;
using UnityEngine;
using Castle.Units;
using Castle.Layouts;
using Castle;
using CyleTia.Case;

public class CasePageTester : MonoBehaviour {
	
	/// <summary>
	/// Zero-based section index. openPage checks it against the section count, so a value out of
	/// range shows nothing.
	/// </summary>
	public int Section;
	/// <summary>
	/// Zero-based page index within the chosen section. It is checked the same way as Section.
	/// </summary>
	public int Page;
	public cuiWindowManager_Unity mgr;
	private SimpleCaseStudyView view;
	private Case _case;
	/// <summary>
	/// Frame countdown used by Update. Starting at 15, it reaches 0 on the sixteenth frame, where
	/// openPage runs once. It then goes to -1 and -2, and after that Update does nothing.
	/// </summary>
	private int counter = 15;

	
	void Start ()
	{
		mgr.Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
		mgr.Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
		mgr.Viewport.ViewportRegion = new Regioni(0,0,Screen.width,Screen.height);
		mgr.Viewport.CastleSpaceCenter = new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x*.5f), (int)(mgr.Viewport.ViewportRegion.Size.y*.5f));

		view = new SimpleCaseStudyView();
		mgr.setTopWindow(view.TopWindow);

		foreach(Module m in ProjectController.CurrentProject.Module)
		{
			if (m.Type == Module.ModuleType.CaseModule)
			{
				// The loop does not stop at the first match, so if there are several case modules,
				// the last one's result stays in _case.
				_case = m.deserializeModel(Castle.Utilities.cauSerializer.DeserializeMode.FromResources) as Case;
				if (_case == null)
				{
					Debug.Log("no case found!");
				}
			}
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (counter == 10)
		{
			counter--;
		}
		else if (counter == 0)
		{
			openPage();
			counter--;
		}
		else if (counter >= -1)
		{
			counter--;
		}
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(200, 0, 100, 25), "Save Case"))
		{
			SerializeCase();
			Debug.Log("Save Case Temp");
		}
		else if (GUI.Button(new Rect(300, 0, 100, 25), "Load Case"))
		{
			Debug.Log("Load Case Temp");
			// The view's page and case are cleared before the old case is disposed and replaced.
			view.CurrentPage = null;
			view.CurrentCase = null;
			_case.Dispose();
			_case = null;
			string path = UnityPaths.Join(Application.dataPath, "..", "Temp");
			// Reads the file that SerializeCase writes. init runs before openPage, so the page and
			// its blocks are started on the freshly loaded case.
			_case = cauSerializer.deserializeFromFile<Case>(path + "/case.xml");
			_case.init();
			openPage();
		}
	}
	
	private void openPage()
	{
		view.CurrentCase = _case;
		if(_case != null && _case.iSections.Count > Section && _case.iSections[Section].iPages.Count > Page)
		{
			try
			{
				view.CurrentPage = _case.iSections[Section].iPages[Page];
				if (!view.CurrentPage.isCompleted)
				{
					for (int i = 0; i < view.CurrentPage.Block.Count; i++)
					{
						// Block messages raised by ShowNext are only logged, through
						// page_blockCondition. Blocks are subscribed and started only when the
						// page is not yet completed.
						view.CurrentPage.Block[i].ShowNext += new SenderDelegateResult<BlockCondition,BlockConditionMessage>(page_blockCondition);
						view.CurrentPage.Block[i].start(view.CurrentPage);
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError("could not start page: " + e.Message + "\n" + e.StackTrace);
			}
		}
	}
	
	protected void page_blockCondition(BlockCondition b, BlockConditionMessage m)
	{
		Debug.Log("Block Message Received: " + m.Name + " " + m.GetType().ToString() + " from Block condition: " + b.Name + " " + b.GetType().ToString());
	}

	private void SerializeCase()
	{
		string path = UnityPaths.Join(Application.dataPath, "..", "Temp");
		
		// Nothing is written unless the Temp folder already exists. The same _case goes to the
		// same file once for each case module.
		if(Directory.Exists(path))
		{
			foreach (Module m in ProjectController.CurrentProject.Module)
			{
				if (m.Type == Module.ModuleType.CaseModule)
				{
					List<Type> casters = new List<Type>();
					casters.Add(typeof(Case));
					cauSerializer.serializeToFile(_case, path + "/case.xml");
				}
			}
		}
		
		else
		{
			Debug.LogError("Cannot serialize Case. Directory doesn't exist. Ignore if you are in editor and didn't enter a username.");
		}
	}
	
}
