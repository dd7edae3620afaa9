/*
 * Drives the authoring tools on a test scene. Testers are added to the window manager's object,
 * with their public fields set by reflection. The editor project controller loads and saves the
 * project XML inside a temporary project folder. A generated layout and a schema-checked XML
 * document are written to disk and read back. The context menu is driven by simulated mouse and
 * keyboard frames. Each test instance owns its own temporary folder. Dispose puts the process's
 * working directory back before End is handed that folder, so a test that changes the current
 * directory doesn't carry it into the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Castle;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The authoring tools as start/AuthoringTools.cs joins them: the page testers' scene, the
	/// editor-side project and page files, the XML editor's document and the context menu.
	/// </summary>
	public class AuthoringToolsTests : IDisposable
	{
		/// <summary>
		/// Made fresh for each test instance, so tests never share files. It is the folder handed
		/// to Start and End, and the edit-mode test builds its project here.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "AuthoringTools_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Captured when the instance is built, before any test calls SetCurrentDirectory, so
		/// Dispose can restore it.
		/// </summary>
		readonly string workingDirectory = Directory.GetCurrentDirectory();

		public void Dispose()
		{
			Directory.SetCurrentDirectory(workingDirectory);
			End(persistent);
		}

		/// <summary>
		/// The tester's scene as start/ makes it: the window manager, CastleSetup and the tester.
		/// </summary>
		static T openTester<T>(int section, int page) where T : MonoBehaviour
		{
			// Manager is kept in ProgramRun's static state, so helpers such as PageIn work on this
			// scene.
			Manager = TestScene.Open();
			Manager.gameObject.AddComponent<CastleSetup>();
			T tester = Manager.gameObject.AddComponent<T>();
			// GetField without binding flags finds only public instance fields. A tester without a
			// public field called mgr, Section or Page gets null here and the SetValue call
			// throws. All three are set before the 20 steps run, so the tester already holds them
			// when those frames run.
			typeof(T).GetField("mgr").SetValue(tester, Manager);
			typeof(T).GetField("Section").SetValue(tester, section);
			typeof(T).GetField("Page").SetValue(tester, page);
			EngineHost.Step(20);
			return tester;
		}

		[Fact]
		public void PageTestersOpenTheNamedPageOfTheirModule()
		{
			openTester<GuidePageTester>(0, 1);
			// Section 0 and page 1 are expected to show the page titled "Moving on" in the guide's
			// content pane.
			Assert.Equal("Moving on", PageIn("Guide/ContentPane/ManualContentParent"));

			// Runs between the two testers, before the case tester opens its own scene.
			ResetProject();
			openTester<CasePageTester>(0, 1);
			Assert.Equal("Second tested page", PageIn("CaseStudy/ContentPane"));
		}

		[Fact]
		public void EditModeLoadsAndSavesTheProjectAndAPageFile()
		{
			// The editor's working folder is the project's, which holds Assets.
			TestScene.Open();
			string assets = Path.Combine(persistent, "Assets");
			string settings = Path.Combine(assets, "Project", "Resources", "ProjectSettings");
			// Each file is copied from the repository's 002_CyleTia/Assets to the same relative
			// path under the temporary Assets folder. Its folder is created first because
			// File.Copy does not create directories.
			foreach (string file in new[] { "Project/Resources/ProjectSettings/project.xml", "BookEditor/Resources/Configs/Data/defaultBookEditor.xml" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(assets, file)));
				File.Copy(Path.Combine(TestScene.RepoRoot, "002_CyleTia", "Assets", file), Path.Combine(assets, file));
			}
			// The current directory and DataPath both point into the temporary project, so the
			// edit-mode controller reads and writes these copies and not the repository's files.
			Directory.SetCurrentDirectory(persistent);
			EngineHost.DataPath = assets;
			EngineHost.EditMode = true;

			Project loaded = null;
			int modules = 0;
			// Kept in a variable so that the same delegate instance can be removed in finally.
			// This lambda captures loaded, so writing it again would make a new delegate that -=
			// would not match.
			EditorProjectController.ProjectControllerDelegate told = p => loaded = p;
			EditorProjectController.CurrentProjectUpdate += told;
			try
			{
				// Reading CurrentProject is expected to raise CurrentProjectUpdate with the very
				// same object, which Assert.Same checks.
				Project project = EditorProjectController.CurrentProject;
				Assert.Same(project, loaded);
				project.version = "authored";
				modules = project.Module.Count;
				EditorProjectController.saveProject();
			}
			finally
			{
				// Unsubscribes even when an assertion above throws, so the static event does not
				// keep this test's closure for later tests.
				EditorProjectController.CurrentProjectUpdate -= told;
			}
			// Reads the saved file with the serializer directly, not through the controller, so
			// the check sees what is on disk.
			Project again = cauSerializer.deserializeFromFile<Project>(Path.Combine(settings, "project.xml"));
			Assert.Equal("authored", again.version);
			Assert.Equal(modules, again.Module.Count);

			// A page file of the editor is read from and written to Assets/ under the project folder.
			Directory.CreateDirectory(Path.Combine(assets, "Pages"));
			File.WriteAllText(Path.Combine(assets, "Pages", "page.xml"), "<CyleTia.Page UID=\"authoring-file\" Name=\"Filed page\" />");
			PageFileInfo info = new PageFileInfo();
			// The path is relative; the file it must find was written under Assets in the project
			// folder above.
			info.FilePath = "Pages/page.xml";
			info.Container = new PageContainer();
			info.init();
			Assert.Equal("Filed page", info.Name);
			info.Page.Name = "Renamed page";
			info.serializePage();
			Assert.Equal("Renamed page", cauSerializer.deserializeFromFile<CyleTia.Page>(Path.Combine(assets, "Pages", "page.xml")).Name);
			Assert.False(info.Touched_Unsaved);
		}

		[Fact]
		public void GeneratedLayoutAndXmlEditorDocumentWriteFilesTheirReadersReadBack()
		{
			// A generated layout's window data, written as a layout file and read again.
			TestScene.Open();
			Directory.CreateDirectory(persistent);
			WrittenResponseWidget widget = new WrittenResponseWidget();
			widget.Style = Path.Combine(Application.dataPath, "BookEditor_SharedAssets", "Resources", "Layouts", "Widgets", "WrittenResponse.xml");
			// Built only for what its constructor does; the controller object itself is not kept.
			new GeneratedLayoutController(widget);
			cuiWindowDataType generated;
			System.Collections.Generic.List<dtTextInterface> mainText, etcText;
			Assert.True(widget.Generate(out generated, out mainText, out etcText));
			cuiLayoutWriter_XML writer = new cuiLayoutWriter_XML();
			writer.write(generated);
			writer.saveToPath(Path.Combine(persistent, "Generated.xml"));
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(Path.Combine(persistent, "Generated.xml"));
			Assert.Equal(generated.Name, reader.getTopWindowDataType().Name);
			// Only the names of the top window and of its direct children are compared, and in
			// order.
			Assert.Equal(generated.children.Select(c => c.Name), reader.getTopWindowDataType().children.Select(c => c.Name));

			string schema = Path.Combine(persistent, "notes.xsd");
			string xml = Path.Combine(persistent, "notes.xml");
			// In this schema the root notes holds one or two note elements. Each note has an
			// optional by attribute whose default is "author".
			File.WriteAllText(schema, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">"
				+ "<xs:element name=\"notes\" type=\"Notes\" /><xs:complexType name=\"Notes\"><xs:sequence>"
				+ "<xs:element name=\"note\" minOccurs=\"1\" maxOccurs=\"2\"><xs:complexType><xs:attribute name=\"by\" type=\"xs:string\" default=\"author\" /></xs:complexType></xs:element>"
				+ "</xs:sequence></xs:complexType></xs:schema>");
			// The created file must already hold one note, since the schema needs at least one for
			// validate to pass. The first add below makes two. The second add is refused because
			// maxOccurs is 2, and the reload finds 2 notes.
			ValidatedXMLDocument.createXML(xml, schema);

			ValidatedXMLDocument doc = new ValidatedXMLDocument(xml, schema);
			Assert.True(doc.validate());
			XmlSchemaComplexType notes = (XmlSchemaComplexType)doc.getSchemaElementTypeByName("Notes");
			XmlSchemaElement note = (XmlSchemaElement)((XmlSchemaSequence)notes.Particle).Items[0];
			XmlElement added;
			Assert.True(doc.addSchemaElementAt(note, doc.Root, out added));
			Assert.False(doc.addSchemaElementAt(note, doc.Root, out added));
			Assert.Equal("note", ((XmlSchemaElement)doc.getSchemaElementFor(doc.Root.FirstChild).schemaObject).Name);
			doc.saveXML();

			ValidatedXMLDocument again = new ValidatedXMLDocument(xml, schema, true);
			Assert.Equal(2, again.getNodesBy("note").Count);
			// Nothing above sets by, so the "author" value read here is the schema's default.
			Assert.Equal("author", again.getAttributeBy(again.Root.FirstChild, "by").Value);
		}

		[Fact]
		public void ContextMenuOpensOnARightClickAndEditValueLogsTheEdit()
		{
			// Sets the private static inst field to null before Start, so a menu left from an
			// earlier test in the same process is not reused.
			typeof(Castle.Operators.ContextMenu).GetField("inst", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);
			Castle.Operators.ContextMenu.addOperator(new Castle.Operators.EditValueOperator());
			cuiLabel version = (cuiLabel)Find("SimpleMenuBar/TopBar/VersionLabel");

			// Window y grows downward while mouse y counts from the bottom of the screen, so y is
			// flipped. Both axes are moved 5 pixels inside the label's top-left corner. For
			// example, with a screen height of 600 and the label at y 20, the mouse y is 600 - 20
			// - 5 = 575.
			EngineHost.SetMousePosition(version.ScreenPos.x + 5, Screen.height - version.ScreenPos.y - 5);
			Frame();
			// Button 1 is the right button. Press and release each get their own frame, so the
			// down and the up are seen separately.
			EngineHost.SetMouseButton(1, true);
			Frame();
			EngineHost.SetMouseButton(1, false);
			Frame();
			Click("Context Window/Castle.cuiButton");
			Click("Edit Value/Castle.cuiTextArea");
			TypeText("b");
			Click("Edit Value/Done.Button");

			Assert.Null(Find("Edit Value"));
			// The label started as "v1.0", and the typed "b" is appended to it.
			Assert.Equal("v1.0b", version.Value);
			// Last throws if no event has this ID, so the edit must have been logged.
			cmEvent edit = cmManager.get().getEventList().Last(ev => ev.ID == "EditValueOperation");
			Assert.Equal("v1.0b", edit.Value);
		}
	}
}
