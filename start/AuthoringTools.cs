using System;
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The authoring tools a scene may hold, added when a "--tool NAME" option names them:
	/// CasePageTester and GuidePageTester (their own scene: the window manager and the tester, in
	/// place of CyviNia; "--tool CasePageTester:SECTION:PAGE" sets the tester's Section and Page),
	/// AuthenticateUser_Starter (Castle's sign-in window in place of CyviNia, on CastleSetup's connection),
	/// ContextMenu (the desktop context menu on the main scene, with EditValueOperator).
	/// </summary>
	public static class AuthoringTools
	{
		/// <summary>
		/// Adds a page tester or the sign-in starter named by an option to the scene's object and
		/// gives it the scene's window manager; false when none is named.
		/// </summary>
		public static bool addTester(GameObject scene, cuiWindowManager_Unity mgr)
		{
			foreach (string tool in Tools.Named)
			{
				string[] parts = tool.Split(':');
				if (parts[0] == "AuthenticateUser_Starter")
				{
					// Castle's own sign-in window, on the connection CastleSetup makes at start.
					AuthenticateUser_Starter starter = scene.AddComponent<AuthenticateUser_Starter>();
					starter.manager = mgr;
					starter.castleSetup = scene.GetComponent<Castle.Serialization.CastleSetup>();
					return true;
				}
				// Only the testers' arguments are numbers (DebugAssetBundleTest's are file names).
				if (parts[0] != "CasePageTester" && parts[0] != "GuidePageTester")
					continue;
				int section = parts.Length > 1 ? int.Parse(parts[1]) : 0;
				int page = parts.Length > 2 ? int.Parse(parts[2]) : 0;
				if (parts[0] == "CasePageTester")
				{
					CasePageTester tester = scene.AddComponent<CasePageTester>();
					tester.mgr = mgr;
					tester.Section = section;
					tester.Page = page;
					return true;
				}
				if (parts[0] == "GuidePageTester")
				{
					GuidePageTester tester = scene.AddComponent<GuidePageTester>();
					tester.mgr = mgr;
					tester.Section = section;
					tester.Page = page;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the other named tools to the running scene.
		/// </summary>
		public static void add(GameObject scene)
		{
			foreach (string tool in Tools.Named)
			{
				switch (tool.Split(':')[0])
				{
					case "ContextMenu":
						Castle.Operators.ContextMenu.addOperator(new Castle.Operators.EditValueOperator());
						break;
				}
			}
		}
	}
}
