/*
 * Drives the case study's question widgets through the real UI in a signed-in run. Each test calls
 * signIn, opens a question page with OpenCasePage, and then clicks, types or drags with simulated
 * mouse and keyboard input. It checks which elements are shown, the widget's own state and the
 * metric events sent. The RecordingWriter is added to cmManager only after start, and metric reads
 * the latest recorded value for an id. widget finds a page by UID in the most recently added case
 * study controller and returns its first widget of the given type. This lets tests read data such
 * as attempts, revisions and locks directly. One test closes the connection and signs in again
 * without starting over, to see a submitted answer restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The question widgets on their case pages (q-*, after p4), as the program starts them.
	/// Needs the stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class QuestionWidgetTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "QuestionWidgets_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// One writer per test instance, collecting events only from the moment signIn adds it.
		/// </summary>
		readonly RecordingWriter metrics = new RecordingWriter();

		public void Dispose()
		{
			End(persistent);
		}

		/// <summary>
		/// Starts the program as start/ does, signs the learner in on a new attempt (or continues
		/// the one the server holds) and records the metric events from then on.
		/// </summary>
		void signIn(bool startOver = true)
		{
			// With startOver false, the attempt the server holds is continued instead of a new one
			// being started.
			StartCase(persistent, startOver);
			cmManager.AddWriter(metrics);
		}

		T widget<T>(string pageUID) where T : Widget
		{
			iPage page;
			// Uses the last controller in CaseStudyController.inst, which is the case study the
			// latest sign-in opened.
			Assert.True(CaseStudyController.inst[CaseStudyController.inst.Count - 1].CaseStudy.tryGetPageByUID(pageUID, out page));
			// Returns the page's first widget of type T, or null when it has none.
			return (T)((PageRef)page).PageValue.Widgets.Find(w => w is T);
		}

		void moveTo(cuiWindow w)
		{
			// The window's centre is in top-left screen coordinates, while the mouse y runs from
			// the bottom, so y is flipped. For example, a window at (100,50) with size (40,20) has
			// its centre at (120,60), which becomes mouse y 540 on a 600-high screen.
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			EngineHost.Step();
		}

		void drag(string from, string to)
		{
			moveTo(Find(from));
			// The button is held for two frames before moving, and the pointer rests one frame
			// over the target before release.
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			moveTo(Find(to));
			EngineHost.Step();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static void type(string text)
		{
			TypeText(text);
			EngineHost.Step();
		}

		string metric(string id)
		{
			// The latest event wins, and null means none was sent. Tests use that null to check
			// that a wrong answer sent nothing.
			cmEvent ev = metrics.events.LastOrDefault(e => e.eID == id);
			return ev == null ? null : ev.eValue;
		}

		bool pressed(string path)
		{
			// Reads back a chosen answer by its button staying in the Depressed state.
			return ((cuiButton)Find(path)).State == cuiButton.ButtonState.Depressed;
		}

		[Fact]
		public void MultipleChoiceAndQuestionAnswerPagesGradeShowTheExplanationAndSendTheMetric()
		{
			signIn();

			OpenCasePage("q-mc", "Multiple choice");
			Assert.False(Shows("MultipleChoice/SubmitButton"));
			Click("MultipleChoice/Heart");
			Click("MultipleChoice/SubmitButton");
			Assert.True(Shows("MultipleChoice/Heart/Explanation"));
			Assert.True(((cuiRadioButtonGroup)Find("MultipleChoice/mc-organ")).ReadOnly);
			Assert.Equal("heart", metric("mc-organ"));

			// Retry until correct (v1): a wrong answer is cleared for another try.
			OpenCasePage("q-qa", "Question answer");
			Click("QuestionAnswer/Lung");
			Click("QuestionAnswer/SubmitButton");
			// A wrong answer resets chosenAnswer to "-1" and sends no metric.
			Assert.Equal("-1", widget<QuestionAnswerWidget>("q-qa").data.chosenAnswer);
			Assert.Null(metric("qa-organ"));
			Click("QuestionAnswer/Heart");
			Click("QuestionAnswer/SubmitButton");
			Assert.True(Shows("QuestionAnswer/Heart/Explanation"));
			Assert.Equal("2", metric("qa-organ"));

			// Retry until correct (v2): a submit with nothing chosen is refused; a wrong answer
			// shows its explanation and stays open; the right one locks, tallies and sends the
			// number of attempts.
			OpenCasePage("q-qa2", "Question answer v2");
			QuestionAnswerWidget_v2 qa = widget<QuestionAnswerWidget_v2>("q-qa2");
			// Reads the two labels as "correct/incorrect", for example "0/1" after one wrong
			// submit.
			Func<string> tallies = () => ((cuiLabel)Find("QuestionAnswer/CorrectTally")).Value + "/" + ((cuiLabel)Find("QuestionAnswer/IncorrectTally")).Value;
			Click("QuestionAnswer/SubmitButton");
			Assert.Equal(0, qa.data.numberOfAttempts);
			Click("QuestionAnswer/Lung");
			Click("QuestionAnswer/SubmitButton");
			EngineHost.Step(2);
			Assert.True(Shows("QuestionAnswer/Lung/Explanation"));
			Assert.False(qa.LockAnswers);
			Assert.Equal("0/1", tallies());
			Click("QuestionAnswer/Heart");
			Assert.False(Shows("QuestionAnswer/Lung/Explanation"));
			Click("QuestionAnswer/SubmitButton");
			EngineHost.Step(2);
			Assert.True(Shows("QuestionAnswer/Heart/Explanation"));
			Assert.True(qa.LockAnswers);
			Assert.Equal("1/0", tallies());
			Assert.Equal("2", metric("qa2-organ"));
			// Each of the two real submits, Lung and then Heart, adds a revision, and the empty
			// submit adds none.
			Assert.Equal(new[] { "0", "1" }, qa.moduleData.Revisions.Select(r => string.Join(",", r)).ToArray());
		}

		[Fact]
		public void AnAnswerSavedBySubmittingComesBackOnContinue()
		{
			signIn();
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)Sable.castleConnection;
			// Waits until the server has given an assignment ID that parses as an integer, before
			// any answer is saved.
			Assert.True(WaitFor(() => int.TryParse(connection.AssignmentID, out _)));
			OpenCasePage("q-qa2", "Question answer v2");
			Click("QuestionAnswer/Lung");
			Click("QuestionAnswer/SubmitButton");
			// The run's first sync (set off by a save on the way here) has packed its upload, so
			// the right answer is saved while that sync runs and must be offered for the next one.
			SaveRequestManager sync = Shell.CloudSaveController.requestManager;
			// The right answer must be submitted only after the first sync has packed its upload,
			// so it lands in the next sync.
			Assert.True(WaitFor(() => sync.Status != SaveRequestManager.SaveRequestStatus.CompressingSavedData));
			Click("QuestionAnswer/Heart");
			Click("QuestionAnswer/SubmitButton");
			SyncSave();
			// The save is synced before the connection closes, so the continued attempt can
			// restore it.
			Sable.castleConnection.close();

			signIn(false);

			Assert.True(WaitFor(() => Shows("CaseStudy/ContentPane/PageGroup.Question answer v2")));
			EngineHost.Step(2);
			Assert.True(pressed("QuestionAnswer/Heart"));
			Assert.False(pressed("QuestionAnswer/Lung"));
			Assert.True(widget<QuestionAnswerWidget_v2>("q-qa2").LockAnswers);
		}

		[Fact]
		public void WrittenResponsePagesOfferSubmitAfterFiveCharactersAndLockASingleSubmit()
		{
			signIn();

			OpenCasePage("q-wr", "Written response");
			Click("WrittenResponse/TextField");
			type("abcde");
			// Five characters are not enough, and the sixth brings up the submit button.
			Assert.False(Shows("WrittenResponse/SubmitButton"));
			type("f");
			Assert.True(Shows("WrittenResponse/SubmitButton"));
			Click("WrittenResponse/SubmitButton");
			Assert.Equal("abcdef", metric("wr-heart"));
			type("xyz");
			// After the single submit, typing no longer changes the field.
			Assert.Equal("abcdef", ((cuiTextArea)Find("WrittenResponse/TextField")).Value);

			OpenCasePage("q-wr2", "Written response v2");
			WrittenResponseWidget_v2 wr = widget<WrittenResponseWidget_v2>("q-wr2");
			Click("WrittenResponse/TextField");
			type("beats!");
			Click("WrittenResponse/SubmitButton");
			Assert.Equal(new[] { "beats!" }, wr.moduleData.Revisions.ToArray());
			// The v2 metric prefixes the text with "Initial Hypothesis:" and a newline.
			Assert.Equal("Initial Hypothesis:\nbeats!", metric("wr2-heart"));
			Assert.True(wr.isDone);
			Assert.True(wr.textArea.ReadOnly);
		}

		[Fact]
		public void DragAndDropPagesSnapSendHomeResetLockTheRightOnesAndCountThem()
		{
			signIn();

			// Student mode: a wrong submit sends the wrong ones home; the right ones lock.
			OpenCasePage("q-dnd", "Drag and drop");
			DragNDropWidget dnd = widget<DragNDropWidget>("q-dnd");
			Assert.Equal("Heart", ((cuiButton)Find("DragNDrop/Heart")).Value);
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			// A snapped window takes its slot's screen position.
			Assert.Equal(Find("DragNDrop/AirSlot").ScreenPos, Find("DragNDrop/Heart").ScreenPos);
			drag("DragNDrop/Lung", "DragNDrop/AirSlot");
			// Dropping Lung on the slot Heart holds leaves Heart unsnapped.
			Assert.Null(dnd.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			Assert.True(Shows("DragNDrop/SubmitButton"));
			drag("DragNDrop/Lung", "DragNDrop/Question");
			// Dropping on a non-slot window leaves the dragged window unsnapped.
			Assert.Null(dnd.dragWindows[1].SnappedTo);
			drag("DragNDrop/Lung", "DragNDrop/PumpSlot");
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			Click("DragNDrop/SubmitButton");
			Assert.True(Shows("DragNDrop/IncorrectExplanation"));
			// The wrong submit had Heart in AirSlot, so Heart is sent home.
			Assert.Null(dnd.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			drag("DragNDrop/Lung", "DragNDrop/AirSlot");
			Click("DragNDrop/SubmitButton");
			Assert.True(Shows("DragNDrop/CorrectExplanation"));
			Assert.True(dnd.dragWindows.All(d => d.locked));
			Assert.Equal("2", metric("dnd-organs"));

			// v2, single attempt: reset sends a placed window home; the metric is the count
			// correct.
			OpenCasePage("q-dnd2", "Drag and drop v2");
			DragNDropWidget_v2 dnd2 = widget<DragNDropWidget_v2>("q-dnd2");
			// The mode is set on the widget directly before any drag, since it decides the
			// attempts and the metric.
			dnd2.mode = DragNDropWidget_v2.Mode.Pretest_SingleAttempt;
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			Click("DragNDrop/ResetButton");
			Assert.Null(dnd2.dragWindows[0].SnappedTo);
			Assert.Null(dnd2.Data[0].droppedPosition);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			// Dragging a placed window off its slot clears its dropped position.
			drag("DragNDrop/Heart", "DragNDrop/Question");
			Assert.Null(dnd2.Data[0].droppedPosition);
			drag("DragNDrop/Heart", "DragNDrop/PumpSlot");
			drag("DragNDrop/Lung", "DragNDrop/PumpSlot");
			// Dropping Lung on PumpSlot pushes Heart out.
			Assert.Null(dnd2.dragWindows[0].SnappedTo);
			drag("DragNDrop/Heart", "DragNDrop/AirSlot");
			Click("DragNDrop/SubmitButton");
			Assert.True(Shows("DragNDrop/IncorrectExplanation"));
			Assert.True(dnd2.LockAnswers);
			// Both windows end in the wrong slots, so the single attempt locks the widget with a
			// count correct of "0".
			Assert.Equal("0", metric("dnd2-organs"));
		}

		[Fact]
		public void OneGroupPressSubmitsEveryQuestionAndReportsAllCorrect()
		{
			signIn();
			OpenCasePage("q-group", "Group submit");
			MultiSubmitableWidget group = widget<MultiSubmitableWidget>("q-group");
			int allCorrect = 0;
			group.OnAllCorrect += w => allCorrect++;

			// The group button stays hidden until both questions have an answer.
			Assert.False(Shows("GroupQuestion2/GroupSubmitButton"));
			Click("GroupQuestion1/Heart");
			Click("GroupQuestion2/Lung");
			EngineHost.Step(3);
			Assert.True(Shows("GroupQuestion2/GroupSubmitButton"));
			Click("GroupQuestion2/GroupSubmitButton");
			EngineHost.Step(3);

			// One group press grades both questions, fires OnAllCorrect once, sends each
			// question's metric and hides the button.
			Assert.Equal(1, allCorrect);
			Assert.Equal("heart", metric("group-q1"));
			Assert.Equal("lung", metric("group-q2"));
			Assert.False(Shows("GroupQuestion2/GroupSubmitButton"));
		}
	}
}
