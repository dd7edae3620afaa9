/*
 * Unit tests of the Castle layer, each on a fresh test scene opened in the constructor, because
 * xUnit builds a new instance for each test. They cover a conditional effect's XML round trip, and
 * an effect and an AND event reacting to fired observable events after a few engine steps. They
 * also cover event writers, references between dynamic texts, and line wrapping of marked-up text.
 * Lamp is the object a member action finds by path. RecordingWriter keeps every event handed to
 * it, in arrival order.
 */
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class Lamp
	{
		public bool lit;
		public string colour = "white";
	}

	class RecordingWriter : cmWriter
	{
		public List<cmEvent> events = new List<cmEvent>();
		public void onNewEvent(cmEvent ev) { events.Add(ev); }
		public void onNewEventList(List<cmEvent> ev) { events.AddRange(ev); }
		public void onShutdown() { }
	}

	public class CastleFirstLayerTests
	{
		public CastleFirstLayerTests()
		{
			TestScene.Open();
		}

		static ConditionalEffect lampEffect()
		{
			ConditionalEffect effect = new ConditionalEffect();
			effect.EventPaths.Add(new ObservableEventPathObject { ObservedEventPath = "event://switch" });
			effect.Effects.Add(new MemberAction { TargetPath = "object://lamp", MemberName = "lit", ApplyValue = "true" });
			return effect;
		}

		[Fact]
		public void SerializableEffectRoundTripsThroughXml()
		{
			string xml = cauSerializer.serializeString(lampEffect());
			ConditionalEffect back = cauSerializer.deserializeString<ConditionalEffect>(xml);

			Assert.Equal("event://switch", back.EventPaths[0].ObservedEventPath);
			MemberAction action = Assert.IsType<MemberAction>(back.Effects[0]);
			Assert.Equal("lit", action.MemberName);
			Assert.Equal("object://lamp", (string)action.TargetPath);
		}

		[Fact]
		public void ConditionalEffectAppliesMemberActionWhenItsEventFires()
		{
			Lamp lamp = new Lamp();
			ObservableEvent<Lamp> onSwitch = new ObservableEvent<Lamp>();
			ConditionalEffect effect = lampEffect();
			// Only these two paths resolve; any other path gives null.
			effect.start(path => path == "event://switch" ? onSwitch : null, path => path == "object://lamp" ? lamp : null);

			EngineHost.Step(2);
			// Two steps have passed with no event, so the lamp is still unlit. The check after
			// fire also comes only after two more steps.
			Assert.False(lamp.lit);
			onSwitch.fire(lamp);
			EngineHost.Step(2);
			Assert.True(lamp.lit);
		}

		[Fact]
		public void ConditionalEventWithAndWaitsForEveryPath()
		{
			ObservableEvent first = new ObservableEvent(), second = new ObservableEvent();
			ConditionalEvent both = new ConditionalEvent();
			both.EventPaths.Add(new ObservableEventPathObject { ObservedEventPath = "a" });
			both.EventPaths.Add(new ObservableEventPathObject { ObservedEventPath = "b" });
			int fired = 0;
			both.Event += sender => fired++;
			// Maps "a" to first and every other path, "b" included, to second.
			both.resolve(path => path == "a" ? (ObservableEventBase)first : second);

			first.fire();
			EngineHost.Step(2);
			// With AND, one of the two paths firing is not enough: the count stays 0 until second
			// fires too, and then it is 1.
			Assert.Equal(0, fired);
			second.fire();
			EngineHost.Step(2);
			Assert.Equal(1, fired);
		}

		[Fact]
		public void EventsReachRegisteredWriterAboveThreshold()
		{
			RecordingWriter writer = new RecordingWriter();
			cmManager.AddWriter(writer);
			cmManager.AddEvent("lamp.lit", cmEvent.EventClass.DATA, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "lamp", "true");
			// This second event has an empty ID, and Assert.Single expects only the first event to
			// reach the writer.
			cmManager.AddEvent("", cmEvent.EventClass.DATA, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "no id", "x");

			Assert.Single(writer.events);
			Assert.Equal("lamp.lit", writer.events[0].ID);
		}

		[Fact]
		public void DynamicTextResolvesReferences()
		{
			// $Test.Name inserts the text whose uid is Test.Name, and $$ gives a literal $. So
			// "Hello $Test.Name, that costs $$5" reads "Hello Ada, that costs $5".
			dtManager.loadSourceFromValue(
				"<castle_dynamictext>" +
				"<text><uid>Test.Name</uid><value>Ada</value></text>" +
				"<text><uid>Test.Greeting</uid><value>Hello $Test.Name, that costs $$5</value></text>" +
				"</castle_dynamictext>");

			Assert.Equal("Hello Ada, that costs $5", dtManager.getDTManager().getText("Test.Greeting").Value);
			// Changing the referenced text's RawValue changes Test.Greeting's Value on the next
			// read, so references are resolved when read, not fixed at load.
			dtManager.getDTManager().getText("Test.Name").RawValue = "Grace";
			Assert.Equal("Hello Grace, that costs $5", dtManager.getDTManager().getText("Test.Greeting").Value);
		}

		[Fact]
		public void TextMultiMeshWrapsMarkupIntoLines()
		{
			dtFont font = dtFont.makeFont(null, "", "CastleResources/Fonts/Default", "#000000", 20);
			TextDOM dom = new TextDOM("<b>Bold</b> words that wrap over a narrow window", font);
			// The two meshes differ only in the third argument. With 120 the text wraps onto
			// several lines, and with 4000 it stays on one line.
			TextMultiMesh narrow = new TextMultiMesh(font, dom, 120, 400);
			TextMultiMesh wide = new TextMultiMesh(font, new TextDOM("<b>Bold</b> words that wrap over a narrow window", font), 4000, 400);

			Assert.True(narrow.Lines > 1);
			Assert.Equal(1, wide.Lines);
		}
	}
}
