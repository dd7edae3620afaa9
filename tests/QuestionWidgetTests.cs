using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The question widgets on their case pages (q-*, after p4), as the program starts them.
	/// Needs the stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class QuestionWidgetTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "QuestionWidgets_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;
		readonly RecordingWriter metrics = new RecordingWriter();

		public void Dispose()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
		}

		/// <summary>
		/// Starts the program as start/ does, signs the learner in on a new attempt (or continues
		/// the one the server holds) and records the metric events from then on.
		/// </summary>
		void signIn(bool startOver = true)
		{
			mgr = TestScene.Open();
			EngineHost.PersistentDataPath = persistent;
			SimClickable.OnSimActionEvent = new Castle.Generics.ObservableEvent<string>();
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			CyviNia shell = mgr.gameObject.AddComponent<CyviNia>();
			shell.mgr = mgr;
			shell.sable = sable;
			shell.RunType = CyleTia.Module.PlayerType.CaseModule;
			shell.runAuth = true;
			EngineHost.Step(40);
			click("Login/SableAccount/User/UserField");
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();
			Assert.True(waitFor(() => shows("TrackSelectionView") || shows("ContinueCaseView")));
			if (shows("ContinueCaseView"))
			{
				if (startOver)
				{
					click("ContinueCaseView/StartOverFirstButton");
					click("ContinueCaseView/StartOverButton");
					Assert.True(waitFor(() => shows("TrackSelectionView")));
				}
				else
					click("ContinueCaseView/ContinueButton");
			}
			if (shows("TrackSelectionView"))
			{
				click("TrackSelectionView/Full CaseButton");
				click("TrackSelectionView/SubmitButton");
			}
			Assert.True(waitFor(() => shows("CaseStudy")));
			cmManager.AddWriter(metrics);
		}

		/// <summary>
		/// The case moves to a page through its controller's own link handling ("case://UID").
		/// </summary>
		void gotoPage(string uid, string name)
		{
			SimClickable.OnSimActionEvent.fire("case://" + uid);
			Assert.True(waitFor(() => shows("CaseStudy/ContentPane/PageGroup." + name)));
			EngineHost.Step(2);
		}

		T widget<T>(string pageUID) where T : Widget
		{
			iPage page;
			Assert.True(CaseStudyController.inst[CaseStudyController.inst.Count - 1].CaseStudy.tryGetPageByUID(pageUID, out page));
			return (T)((PageRef)page).PageValue.Widgets.Find(w => w is T);
		}

		cuiWindow find(string path)
		{
			cuiWindow w = mgr.getTopWindow();
			foreach (string name in path.Split('/'))
				w = w == null ? null : w.getWindowByName(name);
			return w;
		}

		bool shows(string path)
		{
			cuiWindow w = find(path);
			return w != null && w.WindowShow;
		}

		void moveTo(cuiWindow w)
		{
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			EngineHost.Step();
		}

		void click(string path)
		{
			moveTo(find(path));
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		void drag(string from, string to)
		{
			moveTo(find(from));
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			moveTo(find(to));
			EngineHost.Step();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static void type(string text)
		{
			foreach (char c in text)
			{
				EngineHost.TypeText(c.ToString());
				EngineHost.Step();
			}
			EngineHost.Step();
		}

		static bool waitFor(Func<bool> done, double seconds = 15)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				EngineHost.Step();
				Thread.Sleep(20);
			}
			return done();
		}

		string metric(string id)
		{
			cmEvent ev = metrics.events.LastOrDefault(e => e.eID == id);
			return ev == null ? null : ev.eValue;
		}

		bool pressed(string path)
		{
			return ((cuiButton)find(path)).State == cuiButton.ButtonState.Depressed;
		}

		[Fact]
		public void MultipleChoiceAndQuestionAnswerPagesGradeShowTheExplanationAndSendTheMetric()
		{
			signIn();

			gotoPage("q-mc", "Multiple choice");
			Assert.False(shows("MultipleChoice/SubmitButton"));
			click("MultipleChoice/Heart");
			click("MultipleChoice/SubmitButton");
			Assert.True(shows("MultipleChoice/Heart/Explanation"));
			Assert.True(((cuiRadioButtonGroup)find("MultipleChoice/mc-organ")).ReadOnly);
			Assert.Equal("heart", metric("mc-organ"));

			// Retry until correct (v1): a wrong answer is cleared for another try.
			gotoPage("q-qa", "Question answer");
			click("QuestionAnswer/Lung");
			click("QuestionAnswer/SubmitButton");
			Assert.Equal("-1", widget<QuestionAnswerWidget>("q-qa").data.chosenAnswer);
			Assert.Null(metric("qa-organ"));
			click("QuestionAnswer/Heart");
			click("QuestionAnswer/SubmitButton");
			Assert.True(shows("QuestionAnswer/Heart/Explanation"));
			Assert.Equal("2", metric("qa-organ"));

			// Retry until correct (v2): a submit with nothing chosen is refused; a wrong answer
			// shows its explanation and stays open; the right one locks, tallies and sends the
			// number of attempts.
			gotoPage("q-qa2", "Question answer v2");
			QuestionAnswerWidget_v2 qa = widget<QuestionAnswerWidget_v2>("q-qa2");
			click("QuestionAnswer/SubmitButton");
			Assert.Equal(0, qa.data.numberOfAttempts);
			click("QuestionAnswer/Lung");
			click("QuestionAnswer/SubmitButton");
			EngineHost.Step(2);
			Assert.True(shows("QuestionAnswer/Lung/Explanation"));
			Assert.False(qa.LockAnswers);
			click("QuestionAnswer/Heart");
			Assert.False(shows("QuestionAnswer/Lung/Explanation"));
			click("QuestionAnswer/SubmitButton");
			EngineHost.Step(2);
			Assert.True(shows("QuestionAnswer/Heart/Explanation"));
			Assert.True(qa.LockAnswers);
			Assert.Equal("2", metric("qa2-organ"));
			Assert.Equal(new[] { "0", "1" }, qa.moduleData.Revisions.Select(r => string.Join(",", r)).ToArray());
		}

		[Fact]
		public void AnAnswerSavedBySubmittingComesBackOnContinue()
		{
			signIn();
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)sable.castleConnection;
			Assert.True(waitFor(() => int.TryParse(connection.AssignmentID, out _)));
			gotoPage("q-qa2", "Question answer v2");
			click("QuestionAnswer/Lung");
			click("QuestionAnswer/SubmitButton");
			click("QuestionAnswer/Heart");
			click("QuestionAnswer/SubmitButton");
			cuiLabel status = (cuiLabel)find("SimpleMenuBar/StatusButton/StatusLabel");
			Assert.True(waitFor(() => status.Value == "Synced." || status.Value == "Sync"));
			if (status.Value == "Sync")
				click("SimpleMenuBar/StatusButton");
			Assert.True(waitFor(() => status.Value == "Synced."));
			sable.castleConnection.close();

			signIn(false);

			Assert.True(waitFor(() => shows("CaseStudy/ContentPane/PageGroup.Question answer v2")));
			EngineHost.Step(2);
			Assert.True(pressed("QuestionAnswer/Heart"));
			Assert.False(pressed("QuestionAnswer/Lung"));
			Assert.True(widget<QuestionAnswerWidget_v2>("q-qa2").LockAnswers);
		}

		[Fact]
		public void WrittenResponsePagesOfferSubmitAfterFiveCharactersAndLockASingleSubmit()
		{
			signIn();

			gotoPage("q-wr", "Written response");
			click("WrittenResponse/TextField");
			type("abcde");
			Assert.False(shows("WrittenResponse/SubmitButton"));
			type("f");
			Assert.True(shows("WrittenResponse/SubmitButton"));
			click("WrittenResponse/SubmitButton");
			Assert.Equal("abcdef", metric("wr-heart"));
			type("xyz");
			Assert.Equal("abcdef", ((cuiTextArea)find("WrittenResponse/TextField")).Value);

			gotoPage("q-wr2", "Written response v2");
			WrittenResponseWidget_v2 wr = widget<WrittenResponseWidget_v2>("q-wr2");
			click("WrittenResponse/TextField");
			type("beats!");
			click("WrittenResponse/SubmitButton");
			Assert.Equal(new[] { "beats!" }, wr.moduleData.Revisions.ToArray());
			Assert.Equal("Initial Hypothesis:\nbeats!", metric("wr2-heart"));
			Assert.True(wr.isDone);
			Assert.True(wr.textArea.ReadOnly);
		}

		[Fact]
		public void DragAndDropPagesSnapSendHomeResetLockTheRightOnesAndCountThem()
		{
			signIn();

			// Student mode: a wrong submit sends the wrong ones home; the right ones lock.
			gotoPage("q-dnd", "Drag and drop");
			DragNDropWidget dnd = widget<DragNDropWidget>("q-dnd");
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			Assert.Equal(find("DragNDrop/AirSlot").ScreenPos, find("DragNDrop/Heart").ScreenPos);
			drag("DragNDrop/Lung", "DragNDrop/AirSlot");
			Assert.Null(dnd.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			Assert.True(shows("DragNDrop/SubmitButton"));
			drag("DragNDrop/Lung", "DragNDrop/Question");
			Assert.Null(dnd.dragWindows[1].SnappedTo);
			drag("DragNDrop/Lung", "DragNDrop/PumpSlot");
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			click("DragNDrop/SubmitButton");
			Assert.True(shows("DragNDrop/IncorrectExplanation"));
			Assert.Null(dnd.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			drag("DragNDrop/Lung", "DragNDrop/AirSlot");
			click("DragNDrop/SubmitButton");
			Assert.True(shows("DragNDrop/CorrectExplanation"));
			Assert.True(dnd.dragWindows.All(d => d.locked));
			Assert.Equal("2", metric("dnd-organs"));

			// v2, single attempt: reset sends a placed window home; the metric is the count
			// correct.
			gotoPage("q-dnd2", "Drag and drop v2");
			DragNDropWidget_v2 dnd2 = widget<DragNDropWidget_v2>("q-dnd2");
			dnd2.mode = DragNDropWidget_v2.Mode.Pretest_SingleAttempt;
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			click("DragNDrop/ResetButton");
			Assert.Null(dnd2.dragWindows[0].SnappedTo);
			Assert.Null(dnd2.Data[0].droppedPosition);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			drag("DragNDrop/Lung", "DragNDrop/PumpSlot");
			Assert.Null(dnd2.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			click("DragNDrop/SubmitButton");
			Assert.True(shows("DragNDrop/IncorrectExplanation"));
			Assert.True(dnd2.LockAnswers);
			Assert.Equal("0", metric("dnd2-organs"));
		}

		[Fact]
		public void OneGroupPressSubmitsEveryQuestionAndReportsAllCorrect()
		{
			signIn();
			gotoPage("q-group", "Group submit");
			MultiSubmitableWidget group = widget<MultiSubmitableWidget>("q-group");
			int allCorrect = 0;
			group.OnAllCorrect += w => allCorrect++;

			Assert.False(shows("GroupQuestion2/GroupSubmitButton"));
			click("GroupQuestion1/Heart");
			click("GroupQuestion2/Lung");
			EngineHost.Step(3);
			Assert.True(shows("GroupQuestion2/GroupSubmitButton"));
			click("GroupQuestion2/GroupSubmitButton");
			EngineHost.Step(3);

			Assert.Equal(1, allCorrect);
			Assert.Equal("heart", metric("group-q1"));
			Assert.Equal("lung", metric("group-q2"));
			Assert.False(shows("GroupQuestion2/GroupSubmitButton"));
		}
	}
}
