/*
 * Steps a user through an ordered list of stages, opening one at a time and advancing when the
 * open stage raises DoneEvent. start initialises every stage with the unit, reshows earlier ones
 * when stacking, then opens the current one. HandleDoneEvent closes the previous stage in cycling
 * mode, moves CurrentStage on, fires Done after the last stage and wraps round if loop is set.
 * Outside code reads the stages' windows and layouts through TopWindows and Views.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Castle.Generics;
using Castle.Serialization;
using Castle;
using Castle.Layouts;

namespace CyleTia
{
	[XmlType("CyleTia.ClickMoreWidget")]	
	public class ClickMoreWidget : Widget, WidgetWithViews, iContainer
	{
		[Castle.Serialization.Attribute("EditorHide")]
		public Int32 CurrentStage;

		public Boolean loop;
		
		///<summary>
		/// Collection of screens for this screen set.  loaded from serialized xml object
		/// </summary>
		protected List<ClickMoreStage> stages = new List<ClickMoreStage> ();
		
		// additive stacks the screens on the screen so the user sees them stacked on top of one another.
		// otherwise, it merely cycles through the screens.
		public Boolean additive = true;
		
		protected ObservableEvent<ClickMoreWidget, ClickMoreStage> _onStageMoreClick = new ObservableEvent<ClickMoreWidget, ClickMoreStage>();
		
		public ClickMoreWidget() : base()
		{
			
		}
		
		protected int numberOfStages
		{
			get { return Stages == null? 0 : Stages.Count; }
		}
		
		override public void start()
		{
			base.start();

			LoadStages(Unit);

			if (CurrentStage != 0)
			{
				if (additive == true)
				{
					// A restored CurrentStage of 3 in additive mode shows stages 0 to 2 first so
					// the stack looks as before; a failure in one stage is logged and the rest
					// still show.
					for (int i = 0; i < CurrentStage; i++)
					{
						try
						{
							Stages[i].showContent();
						}
						catch(Exception ex)
						{
							UnityEngine.Debug.LogException(ex);
						}
					}
				}

				OpenStage(CurrentStage);
			}
			else
			{
				OpenStage(CurrentStage);
			}
		}
		
		override public void Dispose()
		{
			// Unhooks every stage, not just the open one, since OpenStage may have subscribed any
			// of them.
			for (Int32 i = 0; i < stages.Count; i++)
			{
				stages[i].Dispose();
				stages[i].DoneEvent -= HandleDoneEvent;
			}
		}
		
		virtual protected void HandleDoneEvent(ClickMoreStage stage)
		{
			if(CurrentStage >= 0 && CurrentStage < stages.Count)
			{
				// Unsubscribing first means a second DoneEvent from the stage just finished cannot
				// advance the widget twice.
				stages[CurrentStage].DoneEvent -= HandleDoneEvent;
				
				// In cycling mode the stage before the one just finished is closed; finishing
				// stage 0 with loop on closes the last stage, left open from the previous lap.
				if (additive == false)
				{
					if (CurrentStage > 0)
						stages[CurrentStage-1].close();
					else if (loop == true)
						stages[stages.Count - 1].close();
				}
			}
			
			// Must increment stage before firing Stage Change
			CurrentStage++;

			// With 4 stages, finishing stage 3 makes CurrentStage 4: Done fires, and only with
			// loop set does it reset to 0 and reopen; otherwise CurrentStage stays 4 and nothing
			// opens.
			if (CurrentStage == numberOfStages)
			{
				if (Done != null)
					Done.fire(this);
				
				if (loop)
				{
					CurrentStage = 0;
					OpenStage(CurrentStage);
				}
			}
			else
			{
				OpenStage(CurrentStage);
			}
			
			// Reports the stage that finished, after the next stage has already been opened.
			if (OnStageMoreClick != null)
				OnStageMoreClick.fire(this, stage);
		}
		
		protected void LoadStages(UnitModel unit)
		{
			for (int i = 0; i < stages.Count; i++)
			{
				stages[i].init(unit);
			}
		}
		
		protected void OpenStage(Int32 stageIndex)
		{
			// An index at or past the end opens nothing.
			if(stages.Count > 0 && stageIndex < stages.Count)
			{
				stages[stageIndex].start(this); // <-- start may open a dialog, which results in an event firing
				// Removing before adding keeps a single subscription when a stage is reopened on a
				// loop; because the handler is attached after start, a DoneEvent fired during
				// start is not seen here.
				stages[stageIndex].DoneEvent -= HandleDoneEvent;
				stages[stageIndex].DoneEvent += HandleDoneEvent;
			}
		}
		
		[XmlArray("Stages")]
		[XmlArrayItem("ClickMoreStage", typeof(ClickMoreStage))]
		public List<ClickMoreStage> Stages
		{
			get
			{
				return stages;
			}
			set
			{
				// Assigning a new list gives each stage this widget as its Container.
				stages = value;
				for (int i = 0; i < stages.Count; i++)
				{
					stages[i].Container = this;	
				}
			}
		}
		
		[XmlIgnore]
		public IList<cuiWindow> TopWindows
		{
			get
			{
				// Built anew on every read, one entry per stage in order, so changing the returned
				// list does not touch the stages.
				List<cuiWindow> topWindows = new List<cuiWindow>();
				for (Int32 i = 0; i < Stages.Count; i++)
				{
					topWindows.Add(Stages[i].TopWindow);
				}
				return topWindows;
			}
		}
		
		public void destroyTopWindows()
		{
			for (Int32 i = 0; i < Stages.Count; i++)
			{
				Stages[i].destroyTopWindow();
			}
		}

		[XmlIgnore()]
		public IList<LayoutModel> Views
		{
			get
			{
				// Each stage is itself a LayoutModel and is added directly.
				List<LayoutModel> views = new List<LayoutModel>();
				
				for (Int32 i = 0; i < Stages.Count; i++)
				{
					views.Add(stages[i]);
				}
				
				return views;
			}
		}
		[XmlIgnore()]
		public ObservableEvent<ClickMoreWidget, ClickMoreStage> OnStageMoreClick
		{
			get
			{
				return _onStageMoreClick;
			}
			set
			{
				_onStageMoreClick = value;
			}
		}
	}
}
