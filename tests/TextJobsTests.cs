using System.Collections.Generic;
using Castle;
using Castle.Serialization;
using Castle.Units;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TextJobsTests
	{
		const int ScreenHeight = 768;
		readonly cuiWindowManagerMulti_Unity3DOrtho mgr;

		public TextJobsTests()
		{
			mgr = TestScene.Open(1024, ScreenHeight);
		}

		static cuiWindow loadLayout(string xml)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadValue(xml);
			return reader.getTopWindow();
		}

		// Castle space has y down; the engine's mouse has y up.
		static void click(Vector2i castlePoint)
		{
			EngineHost.SetMousePosition(castlePoint.x, ScreenHeight - castlePoint.y);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static void type(string text)
		{
			EngineHost.TypeText(text);
			EngineHost.Step(2);
		}

		const string Texts =
			"<castle_dynamictext>" +
			"<font><uid>Test.Body</uid><file>CastleResources/Fonts/Default</file><size>20</size><color>#000000</color></font>" +
			"<text><uid>Test.Title</uid><value>Lactase breaks lactose down</value></text>" +
			"<text><uid>Test.Enzyme</uid><value>lactase</value></text>" +
			"<text><uid>Test.Body</uid><value>The enzyme <b>$Test.Enzyme</b> breaks lactose into glucose and galactose in the gut</value></text>" +
			"</castle_dynamictext>";

		[Fact]
		public void LabelShowsDynamicTextWrappedToItsWidth()
		{
			dtManager.loadSourceFromValue(Texts);
			cuiWindow page = loadLayout(
				"<castleUiLayout><wdt name=\"Page\" type=\"cuiWindow\"><wdt-attr key=\"Size\">1024,768</wdt-attr>" +
				"<wdt name=\"Body\" type=\"cuiLabel\"><wdt-attr key=\"Size\">200,400</wdt-attr>" +
				"<wdt-attr key=\"dtText\">Test.Body</wdt-attr><wdt-attr key=\"Font\">Test.Body</wdt-attr></wdt>" +
				"<wdt name=\"Fit\" type=\"cuiLabel\"><wdt-attr key=\"Pos\">300,0</wdt-attr><wdt-attr key=\"Size\">200,40</wdt-attr>" +
				"<wdt-attr key=\"dtText\">Test.Title</wdt-attr><wdt-attr key=\"Font\">Test.Body</wdt-attr>" +
				"<wdt-styler type=\"cuiStylerFontFitToSize\"><wdt-attr key=\"Source\"></wdt-attr></wdt-styler></wdt>" +
				"</wdt></castleUiLayout>");
			mgr.setTopWindow(page);
			EngineHost.Step(2);

			cuiLabel_Unity3D body = (cuiLabel_Unity3D)page.getWindowByName("Body");
			Assert.Equal("The enzyme lactase breaks lactose into glucose and galactose in the gut", body.Value);
			Assert.Equal("Test.Body", body.Font.getUID());
			TextMultiMesh mesh = ((cuiTextMeshWindowAnchor_Unity3DOrtho)body.Anchor).TextMesh;
			Assert.True(mesh.Lines > 1);
			Assert.True(body.getRequiredHeight() > 40);

			cuiLabel fit = (cuiLabel)page.getWindowByName("Fit");
			Assert.True(fit.Font.FontSize < 20);
			Assert.True(fit.getRequiredHeight() <= 40);
		}
	}
}
