/*
 * Runs the player application as one Unity component. Update counts loadStep down from 30 and, at
 * fixed steps, sets up the viewport and splash screen, launch-time sims, the web connection and
 * login, then the menu bar, quit dialog and asset bundles, before handing over to login or
 * straight to a new case. Closing login sets the per-user save folder and cloud save, whose close
 * leads through DataReadyBeginCase to the continue prompt or to course-section and track
 * selection. Those paths end in StartNewAttempt or ContinueAttempt, which load the modules and
 * open their controllers. Module save requests go through SerializeAllModules and, after a set
 * interval, start a cloud sync.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Reflection;
using UnityEngine;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;
using Castle;
using Castle.Units;
using static Castle.Defines;
using CyleTia.References;
using CyleTia.MenuBar;
using CyleTia.Case;
using CyleTia.Guide;
using CyleTia.Sim;
using CyleTia.Configuration;

namespace CyleTia
{
	/// <summary>
	/// Start stores this component in inst, and Update drives everything after that. The same
	/// instance owns every controller, the session info and the save flags; if several exist, inst
	/// points to the one whose Start ran last.
	/// </summary>
	public class CyviNia : MonoBehaviour
	{
		/// <summary>
		/// listenForAnchor hands any phrase containing either of these two prefixes to
		/// Application.OpenURL.
		/// </summary>
		public const string HttpURL_Prefix = "http://";
		public const string HttpsURL_Prefix = "https://";
		public const string glossaryPrefix = "glossary://";
		/// <summary>
		/// Passed to each PeriodicTableController this class creates.
		/// </summary>
		public const string periodicTablePrefix = "periodicTable://";
		
		public iGuide guide;
		public iCase casestudy;
		public CyleTia.MenuBar.MenuBar menuBar;
		public CyleTia.References.Glossary glossary;
		public CyleTia.Sim.Sim sim;
		public PeriodicTableModel periodicTable;
		
		/// <summary>
		/// Window manager that hosts every view. setupViewSpace sizes its viewport to the screen,
		/// and its OnNextFrameUpdate event is used here to move work to a later frame.
		/// </summary>
		public cuiWindowManagerMulti_Unity3DOrtho mgr;
		public CastleSetup sable;
		/// <summary>
		/// Decides which models DeserializeModules and DeserializeFreshModules keep, which
		/// controllers InitalizeModuleControllers builds and which one OpenModuleControllers opens;
		/// case models are kept only when this is CaseModule.
		/// </summary>
		public Module.PlayerType RunType = Module.PlayerType.GuideModule;
		
		/// <summary>
		/// When true, step 8 of Update opens login and the flow waits for it. When false the
		/// new-case path starts at once, and the login controller is built with its flag set to
		/// true.
		/// </summary>
		public bool runAuth = true;

		/// <summary>
		/// When set, setupConnection disposes and clears the CastleSetup connection. connection
		/// then stays null, so course-section choice, session-info writing, server credentials and
		/// cloud saves are all skipped.
		/// </summary>
		public bool disableMetricSubmission = false;
		
		/// <summary>
		/// Set in Start; RunAsBuild reads it and reports false until then.
		/// </summary>
		public static CyviNia inst;
		public bool runAsBuild;
		/// <summary>
		/// Set by DataReadyBeginCase to dtUserData.xml inside the user's save folder; null before
		/// that.
		/// </summary>
		public string dtUserDataPath = null;
		
		/// <summary>
		/// Pending-save flag: set when a save is requested or refused, cleared by action_serialize.
		/// Once loading is done, Update calls action_serialize each frame while it stays set, so a
		/// refused save is retried until the directory lock is granted.
		/// </summary>
		private bool flag_Serialize = false;
		/// <summary>
		/// Set after each save so the next Update checks whether enough time has passed for an
		/// automatic cloud sync.
		/// </summary>
		private bool flag_test_triggerAutoSync = false;
		/// <summary>
		/// Records that a save happened while a cloud sync was running. It is cleared when a sync
		/// starts and read when the upload succeeds.
		/// </summary>
		private bool flag_SavedWhileSyncing = false;
		/// <summary>
		/// Time the last sync was started, whether it succeeded or not. It starts as the default
		/// DateTime, so the first auto-sync check after a save sees a very large gap.
		/// </summary>
		private DateTime lastSync;
		/// <summary>
		/// Cached on first use by test_triggerAutoSync; created and added to the project if the
		/// project has none.
		/// </summary>
		private CloudSyncConfiguration cloudSyncConf;

		public CaseStudyController casestudyController;
		public GuideController guideController;
		public GlossaryController glossaryController;
		public SimController simController;
		private AssetBundleController assetBundleController;		
		private MenuBarController menuBarController;		
		private LoginController loginController;		
		private ContinueCaseController continueCaseController;
		private PeriodicTableController periodicTableController;		
		private CloudSaveController cloudSaves;
		public TrackSelectionController trackSelectionController;
		public ListSelectionController courseSectionSelectionController;
		public ListSelectionController versionControlController;
        private QuitController quitController;
		private MetricManager metricsMan;
		
		public Project project;
        /// <summary>
        /// Built on first use and kept. The course-section model is filled once per run, while the
        /// version-warning model has its text and items rebuilt each time it opens.
        /// </summary>
        private ListSelectionModel courseSectionModel,versionControlModel;
        /// <summary>
        /// Assignment attempt, token, course section and rubric version kept in sessionInfo.xml.
        /// RequestSerializeAssignID writes it and DeserializeModules reads it back.
        /// </summary>
        private cmSessionInfo session = new cmSessionInfo();
		/// <summary>
		/// Splash background: created at step 20 and hidden at step 8 of Update.
		/// </summary>
		private cuiTexturedWindow bg = null;

		public static bool RunAsBuild
		{
			get
			{
				if(inst == null){
					return false;
				}
				return inst.runAsBuild;
			}
		}

		private cmWebConnection_SableAPI_v2 connection;
		private bool tryQuit;
		private int waitToQuit;
		/// <summary>
		/// Countdown for the startup sequence in Update. Each frame lowers it by one until it
		/// reaches -1, after which Update runs only the per-frame checks. Starting from 30, step 20
		/// runs on the 11th Update call and the per-frame checks begin on the 32nd.
		/// </summary>
		private int loadStep = 30;
		
		private static string _serializeDataPath = string.Empty;
		/// <summary>
		/// Per-user save folder used by every save and load path. It is static, so it outlives any
		/// one instance. Setting a non-empty value creates the folder if it is missing; the empty
		/// default makes SerializeAllModules and RequestSerializeAssignID skip writing.
		/// </summary>
		public static string serializeDataPath
		{
			get{
				return _serializeDataPath;
			}
			set{
				_serializeDataPath = value;
				if (_serializeDataPath != string.Empty){
								
						if (!Directory.Exists(_serializeDataPath))
					    {
							Directory.CreateDirectory(_serializeDataPath);
					    }
				}
			}
		}
		/// <summary>
		/// Sibling path, not a subfolder: "/data/Chem/amy" gives "/data/Chem/amy_LocalOnly".
		/// MetricManager gets this path, so its data sits outside the folder handed to cloud saves.
		/// The getter does not create the folder.
		/// </summary>
		public static string serializeDataPath_Local{
			get{
				return _serializeDataPath +"_LocalOnly";
			}
		}

		// Use this for initialization
		void Start()
		{
			// Unity runs Start before the first Update, so inst is set before any startup step
			// runs.
			inst = this;
		}
		
		// Update is called once per frame
		void Update()
		{
			// Each step runs only on the frame when loadStep equals its number, so the order is
			// 20, 15, 12, 10, 8. Later steps use what earlier ones built: step 8 hides the splash
			// from step 20 and uses the controllers from steps 12 and 10.
			if (loadStep == 20)
			{setupViewSpace();loadSplashScreen();}
			// Launch-time sims are preloaded only outside the editor.
			if (loadStep == 15 && !Application.isEditor)
			{	loadScenes();}
			if (loadStep == 12)
			{setupConnection();LoadLogin();}
			if (loadStep == 10)
			{
				LoadMenuBar();LoadQuitController();LoadAssetBundle();
			}
			if (loadStep == 8)
			{
				// With authentication the flow goes on when login closes. Without it, the new-case
				// path polls until bundles load. Both branches show the asset bundle view.
				this.bg.Show = false;
				
				if (runAuth)
				{
					Login_OpenRequest(this.loginController);
					
					AsetBundle_OpenRequest(this.assetBundleController);
				}
				else if (!runAuth)
				{
					this.Try_ContinueCase_StartNewRequest();
					AsetBundle_OpenRequest(this.assetBundleController);
				}
			}
			
			if(loadStep >= 0)
			{
				this.loadStep--;
			}
			else
			{
				// Per-frame work that starts only after loading: retry a pending save, check for
				// an auto-sync, and let F5 unlock the next page of a loaded case.
				if (flag_Serialize) {
					action_serialize();
				}

				if (flag_test_triggerAutoSync) {
					test_triggerAutoSync();
				}

				if (casestudy != null) {
					if (Input.GetKeyDown(KeyCode.F5)){
						unlockNextPage();
					}
				}
			}
		}
		
		
		public void unlockNextPage() {
			// Releasing an open guide lock unlocks every guide page, marks the guide completed and
			// enables its return-to-case button.
			if (casestudy.GuideLockOpen)
			{
				this.guideController.unlockAll();
				casestudy.GuideLockOpen = false;
				guide.Completed = true;
                GuideController.guideView.DisableReturnToCaseButton = false;
			}
			
			// b.start records the current page before the message is added; page_blockCondition
			// receives the condition together with its first message.
			BlockCondition b = new BlockCondition();
			iPage currentPage = null;
			
			
			if (casestudy.tryGetPageByUID(casestudy.CurrentPageID,out currentPage)){
				b.start(currentPage);
					
				iPage nextPage = currentPage;
				// Walks forward until a page shown in the progress bar is reached or
				// tryGetNextPage yields null at the end of the case.
				do
				{
					casestudy.tryGetNextPage(nextPage, out nextPage);
				}while(nextPage != null && !nextPage.ShowInProgressBar);
				// On the last page there is no next page to unlock.
				if (nextPage == null)
					return;
				
				b.Message.Add(new CasePageCompletedMessage("case://"+nextPage.UID));
				this.casestudyController.page_blockCondition(b,b.Message[0] as BlockConditionMessage);
			}
		}

		/// <summary>
		/// Runs at step 12. It copies the current project's game name, key and version onto the web
		/// connection. connection stays null when CastleSetup is missing or disabled, when
		/// disableMetricSubmission cleared it, or when it is not a cmWebConnection_SableAPI_v2.
		/// </summary>
		private void setupConnection()
		{
            // The connection is disposed first if it implements IDisposable. After it is cleared,
            // the cast below yields null.
            if (disableMetricSubmission && sable != null) {
                if (sable.castleConnection is IDisposable)
                {
                    ((IDisposable)sable.castleConnection).Dispose();
                }

                sable.castleConnection = null;
            }

            if (sable != null && sable.enabled)
            {
                connection = sable.castleConnection as cmWebConnection_SableAPI_v2;
				// The application name is set even when the connection is not a v2 connection.
				sable.applicationName = ProjectController.CurrentProject.sable_game_name;
                if (connection != null)
                {
                    connection.ApplicationID = ProjectController.CurrentProject.sable_game_name;
                    if (connection != null)
                    {
                        connection.ApplicationID = ProjectController.CurrentProject.sable_game_name;
                        connection.ApplicationKey = ProjectController.CurrentProject.app_key;
                        connection.AppVersion = ProjectController.CurrentProject.version;
                    }
                }
            }
		}

		/// <summary>
		/// Makes the viewport match the screen at full resolution, with its center at half the
		/// size. For 1920x1080 the center is (960, 540); the integer cast truncates, so a width of
		/// 1365 gives 682.
		/// </summary>
		private void setupViewSpace()
		{
			mgr.Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
			mgr.Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
			mgr.Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
			mgr.Viewport.CastleSpaceCenter = new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x * 0.5f), (int)(mgr.Viewport.ViewportRegion.Size.y * 0.5f));
		}

		/// <summary>
		/// Builds the loading screen: a full-screen colored window two pixels larger than the
		/// screen in each dimension, one logo anchored in the middle and a smaller one anchored
		/// bottom right with a relative offset. It is added as a top window and stays until step 8
		/// of Update hides it.
		/// </summary>
		private void loadSplashScreen()
		{
			this.bg = cuiColorWindow.makeColorWindow(null, "0x662d91", "Loading Screen");
			this.bg.RelativeSize = new Vector2f(1.0f,1.0f);
			this.bg.Size =this.mgr.Viewport.ScreenSize + new Vector2i(2,2);

			cuiTexturedWindow logo = cuiTexturedWindow.makeTexturedWindow(this.bg, "BookEditor/Resources/Textures/CogentLogo.png", "CogentLogo");
			logo.RelativeSize_Height = new Vector2f(1.1f,0.5f);
			var logocuiStylerAnchor = new cuiStylerAnchor{
				Target = logo,
				Horizontal = AlignmentHorizontal.CENTER,
				Vertical = AlignmentVertical.MIDDLE
			};

			cuiTexturedWindow talnofenLogo = cuiTexturedWindow.makeTexturedWindow(this.bg, "BookEditor/Resources/Textures/TalnofenLogo.png", "TalnofenLogo");
			talnofenLogo.RelativeSize_Height = new Vector2f(0.1,0.1f);
			var talnofencuiStylerAnchor = new cuiStylerAnchor{
				Target = talnofenLogo,
				Horizontal = AlignmentHorizontal.RIGHT,
				Vertical = AlignmentVertical.BOTTOM,
				RelativeOffset = new Vector2f(0.2f,0.2f)
			};
			
			mgr.addTopWindow(this.bg);
		}
		
		/// <summary>
		/// Built at step 10 for the current platform's bundle. Its BundlesAreLoaded gates both
		/// DataReadyBeginCase and Try_ContinueCase_StartNewRequest.
		/// </summary>
		private void LoadAssetBundle()
		{
			this.assetBundleController = new AssetBundleController(ProjectController.ResourceProject.CurrentPlatformAssetBundle);
		}
		
		/// <summary>
		/// Needs connection from setupConnection, which runs just before it at step 12. RequestOpen
		/// is assigned, replacing any earlier handler, while RequestClose is added;
		/// Login_CloseRequest moves the flow on.
		/// </summary>
		private void LoadLogin()
		{
			this.loginController = new LoginController(connection,!runAuth);
		    this.loginController.RequestOpen = Login_OpenRequest;
            this.loginController.RequestClose += Login_CloseRequest;
			this.loginController.launchView.ApplicationName = ProjectController.ResourceProject.login_applicationName;
			this.loginController.launchView.AppDescription = ProjectController.ResourceProject.login_description;
		}
		
		/// <summary>
		/// Called only when saved XML files exist, so continueCaseController stays null for a user
		/// with no saves. ContinueCase_StartNewRequest checks for null, and the other handlers that
		/// use it run only after this method.
		/// </summary>
		private void LoadContinue()
		{
			Debug.Log("CyviNia.loadContinue");
			this.continueCaseController = new ContinueCaseController();
			this.continueCaseController.RequestContinueCase += ContinueCase_ContinueRequest;
			this.continueCaseController.RequestStartOverCase += ContinueCase_StartNewRequest;
			this.continueCaseController.RequestOpen = ContinueCase_OpenRequest;
		}
		
		/// <summary>
		/// Lists only the visible track groups of the editor project, and gives the view the
		/// model's list.
		/// </summary>
		private void LoadTrackSelection()
		{
			Debug.Log("CyviNia.loadSelectTrackGroup");
			this.trackSelectionController = new TrackSelectionController();

			for (int i = 0; i < EditorProjectController.CurrentProject.TrackGroups.Count; i++)
			{
				if (EditorProjectController.CurrentProject.TrackGroups[i].Visible)
				{
					trackSelectionController.model.trackList.Add(EditorProjectController.CurrentProject.TrackGroups[i]);
				}
			}
			this.trackSelectionController.view.trackList = trackSelectionController.model.trackList;
			
			
			this.trackSelectionController.RequestOpen = TrackSelection_OpenRequest;
            this.trackSelectionController.RequestSubmit += TrackSelection_CloseRequest;
            this.trackSelectionController.RequestBack += TrackSelection_BackRequest;
		}
		
		/// <summary>
		/// Assigns each track pair's track UID to the loaded module of the matching type. Pairs of
		/// module types not listed are skipped.
		/// </summary>
		private void setTracks(TrackGroup trackGroup)
		{
			// The menu shows a loading status while tracks are assigned.
			menuBar.Status = CyleTia.MenuBar.Status.LOADING;
			menuBar.Status_Description = string.Empty;
			Debug.Log("<color=red>setTracks: "+trackGroup.Name+"</color>");
			iTrackable tm = null;
			if (trackGroup != null)
			{
				for (int i = 0; i < trackGroup.TrackPairs.Count; i++)
				{
					Debug.Log("Assign Trackgroup: "+trackGroup.TrackPairs[i].ModuleName+" ID: "+trackGroup.TrackPairs[i].TrackUID);
					tm = null;
					// A model that does not implement iTrackable also leaves tm null, so its pair
					// is skipped as well.
					switch (ProjectController.CurrentProject.getModuleByName(trackGroup.TrackPairs[i].ModuleName).Type)
					{
						case Module.ModuleType.CaseModule_v2:
							tm = casestudy as iTrackable;
							break;
						case Module.ModuleType.CaseModule_v3:		
							tm = casestudy as iTrackable;
							break;
						case Module.ModuleType.GuideModule_v2:
							tm = guide as iTrackable;
							break;
						case Module.ModuleType.GuideModule_v3:
							tm = guide as iTrackable;
							break;
						case Module.ModuleType.GlossaryModule:
							tm = glossary as iTrackable;
							break;
					}
					
					if (tm != null)
					{
						tm.CurrentTrackID = trackGroup.TrackPairs[i].TrackUID;
					}
				}
			}
		}

		/// <summary>
		/// Opens every scene of each sim marked loadOnLaunch and hides it at once, so the scene is
		/// already loaded when shown later. Does nothing when SimManager has no sim list.
		/// </summary>
		public void loadScenes(){
			if (SimManager.Sims != null)
			{
				foreach (CyleTia.Sim.Sim sim in SimManager.Sims)
				{
					if (sim.LoadMode == SimSceneModel.LOADMODE.loadOnLaunch)
					{
						foreach (SimScene simScene in sim.SimScenes)
						{
							simScene.OpenSim();
							simScene.Show = false;
						}
					}
				}
			}
		}
		
		private void LoadMenuBar()
		{
            // Static events: from here on every text-control anchor pick and button action in the
            // app is routed to listenForAnchor.
            cuiTextControl.onAllAnchorPick += this.listenForAnchor_TextControl;
            cuiButton.onButtonAction += this.listenForAnchor_Button;

			menuBar = new CyleTia.MenuBar.MenuBar();
			menuBar.ApplicationVersion = ProjectController.ResourceProject.version;
			// Uses the audio settings stored in the resource project, or adds default ones to it,
			// so a config always exists afterwards.
			menuBar.AudioConfig = ProjectController.ResourceProject.getConfig<AudioConfiguration>();
			if (menuBar.AudioConfig == null){
				menuBar.AudioConfig = new AudioConfiguration();
				ProjectController.ResourceProject.appendConfig(menuBar.AudioConfig);
			}
			menuBarController = new MenuBarController(menuBar,mgr);
			
			menuBarController.RequestLastSaveTime += this.getLastSerializationTime;
            menuBarController.menubarView.RequestQuit += Menu_RequestQuit;
			menuBarController.OnVolumeChange += this.Menu_OnVolumeChange;
			menuBarController.OnRequestSave += Menu_OnRequestSave;

			// Applies the stored volumes to the sound manager now rather than waiting for the
			// first volume change.
			Menu_OnVolumeChange(menuBarController,menuBar.AudioConfig);
		}
		
		private void LoadQuitController()
		{
			this.quitController = new QuitController(mgr);
			this.quitController.load();
		}
		
		
		
		/// <summary>
		/// Queued for a later frame right after StartNewAttempt or ContinueAttempt; it reads
		/// project, which those methods assign. A project without a music stack gets an empty one
		/// added before playback starts.
		/// </summary>
		private void LoadBackgroundMusic()
		{
			BackgroundMusicController.Stack = this.project.getConfig<BackgroundMusicStack>();
			if (BackgroundMusicController.Stack == null){
				BackgroundMusicController.Stack = new BackgroundMusicStack();
				project.appendConfig(BackgroundMusicController.Stack);
			}

			BackgroundMusicController.play();
		}
		
		/// <summary>
		/// Sets the SFX and MUSIC sound types from the configuration; LoadMenuBar also calls it
		/// once with the stored settings.
		/// </summary>
		private void Menu_OnVolumeChange(MenuBarController c, AudioConfiguration audioConfig)
		{
			casSoundManager_Unity.getSoundManager().setTypeVolume("SFX",audioConfig.SFXVolume);
			casSoundManager_Unity.getSoundManager().setTypeVolume("MUSIC",audioConfig.MusicVolume);
		}

		
		/// <summary>
		/// Like the other open handlers here, the view is inserted at index 0 of the top window's
		/// sub-windows before its controller opens.
		/// </summary>
		private void AsetBundle_OpenRequest (AssetBundleController sender)
		{
			mgr.getTopWindow().insertSubWindowAt(this.AssetBundleController.view.TopWindow,0);
			this.assetBundleController.open();		
		}
		
		private void Login_OpenRequest (LoginController sender)
		{
			mgr.getTopWindow().insertSubWindowAt(loginController.launchView.TopWindow,0);

			this.loginController.open();
		}

		/// <summary>
		/// Builds the user's save folder from persistentDataPath, the project name and the user
		/// name: "/data", "Chem" and "amy" give "/data/Chem/amy". Assigning serializeDataPath
		/// creates it. The game name replaces the project name when it is not empty.
		/// </summary>
		private void Login_CloseRequest (LoginController sender)
		{			
			string projectName = ProjectController.CurrentProject.GetProjectName();
			if (ProjectController.CurrentProject.sable_game_name != string.Empty)
			{
				projectName = ProjectController.CurrentProject.sable_game_name;
			}

			string username = sender.launchView.Username;
			// With an empty user name the save folder, cloud save and menu status stay unchanged,
			// and only the login view closes.
			if (username != string.Empty)
			{
				serializeDataPath = Application.persistentDataPath + Path.DirectorySeparatorChar + projectName + Path.DirectorySeparatorChar + username;
			
				// Metrics and cloud save are set up only for a v2 web connection. The cloud save
				// view then opens, and its close leads to DataReadyBeginCase.
				if (CastleSetup.inst.castleConnection is cmWebConnection_SableAPI_v2)
				{	
                    LoadMetricsAndCloudSave();
					CloudSaveOpenRequest(this.cloudSaves);
					cloudSaves.InitiateSaveRequest();
				}

				menuBar.Status = Status.LOADING;
				menuBar.Status_Description = string.Empty;
				menuBar.CaseRole = ProjectController.ResourceProject.menubar_caserole;
				menuBar.Username = sender.launchView.Username;
			}

			loginController.close();
		}
		/// <summary>
		/// Needs serializeDataPath set first: metrics get the local-only sibling folder and cloud
		/// saves get the user folder itself. Metrics ask for session info through
		/// RequestSerializeAssignID, and save-request status changes drive the menu bar.
		/// </summary>
		private void LoadMetricsAndCloudSave()
		{
			this.metricsMan = new MetricManager(connection, serializeDataPath_Local);
			
			this.metricsMan.onRequestAssignIDSerialize += RequestSerializeAssignID;
			
			this.cloudSaves = new CloudSaveController(connection,serializeDataPath);
			this.cloudSaves.RequestClose += CloudSaveCloseRequest;
			
			this.cloudSaves.requestManager.OnStatusChange += SaveRequest_OnStatusChange;
		}

		private void CloudSaveOpenRequest (CloudSaveController sender)
		{
			Debug.Log("CyviNia.CloudSaveOpenRequest");
			mgr.getTopWindow().insertSubWindowAt(this.cloudSaves.view.TopWindow,0);
			this.cloudSaves.open();
		}
		
		/// <summary>
		/// Closing the cloud save view moves the flow on to DataReadyBeginCase.
		/// </summary>
		private void CloudSaveCloseRequest (CloudSaveController sender)
		{
			Debug.Log("CyviNia.CloudSaveRequestClose");
			this.cloudSaves.close();
			
			DataReadyBeginCase();
		}
		
		/// <summary>
		/// Waits for the asset bundles, then picks the path from what is on disk. No XML file
		/// directly inside the save folder starts a new case; any XML file opens the continue
		/// prompt. After that choice, metrics merge cloud-saved data and write their packets.
		/// </summary>
		private void DataReadyBeginCase()
		{
			if (this.assetBundleController.BundlesAreLoaded)
			{
				this.assetBundleController.close();
				
					dtUserDataPath = serializeDataPath + Path.DirectorySeparatorChar + "dtUserData.xml";
					
					DirectoryInfo projDataDir = new DirectoryInfo(serializeDataPath);
					FileInfo[] projectFiles = projDataDir.GetFiles("*.xml");
					if (projectFiles.Length == 0)
					{
						UnityEngine.Debug.Log("SerializeCheck: No User files found");
						this.ContinueCase_StartNewRequest(continueCaseController);
					}
					else
					{
						UnityEngine.Debug.Log("SerializeCheck: User files found!");
						LoadContinue();
						this.ContinueCase_OpenRequest(this.continueCaseController);
					}
				
				if(this.metricsMan != null){
					this.metricsMan.MergeCloudSavedData();
					this.metricsMan.SerializeAllPackets();
				}
			}
			else
			{
				// Not ready yet. Removing before adding keeps a single subscription, so the method
				// tries again on a later frame until BundlesAreLoaded is true.
				this.mgr.OnNextFrameUpdate-=DataReadyBeginCase;
				this.mgr.OnNextFrameUpdate+=DataReadyBeginCase;
			}
		}


		
		private void ContinueCase_OpenRequest (ContinueCaseController sender)
		{
			Debug.Log("CyviNia.ContinueCaseOpenRequest");
			mgr.getTopWindow().insertSubWindowAt(continueCaseController.ccView.TopWindow,0);
			this.continueCaseController.open();
		}

		/// <summary>
		/// Used when runAuth is false: there is no login and no check of saved files. The new-case
		/// path starts once bundles are loaded, polling through OnNextFrameUpdate like
		/// DataReadyBeginCase. continueCaseController is passed as it is and may be null.
		/// </summary>
		private void Try_ContinueCase_StartNewRequest()
		{
			if (this.assetBundleController.BundlesAreLoaded)
			{
				this.assetBundleController.close();
				
				this.ContinueCase_StartNewRequest(this.continueCaseController);
			}
			else
			{
				this.mgr.OnNextFrameUpdate-=Try_ContinueCase_StartNewRequest;
				this.mgr.OnNextFrameUpdate+=Try_ContinueCase_StartNewRequest;
			}
		}
		
		/// <summary>
		/// Entry to the new-case path. Track selection is built once, then course-section selection
		/// opens, which passes on to track selection when no choice is needed. The sender is not
		/// used; the continue prompt is closed if it exists.
		/// </summary>
		private void ContinueCase_StartNewRequest(ContinueCaseController sender)
		{   
			Debug.Log("CyviNia.ContinueCase_StartNewRequest");
			if (trackSelectionController == null)
			{
				LoadTrackSelection();
			}	
			CourseSectionSelection_Open();
			if (continueCaseController != null)
			{
				continueCaseController.close();
			}
		}
		
		/// <summary>
		/// Closes the prompt and moves loading and music to a later frame through the window
		/// manager.
		/// </summary>
		private void ContinueCase_ContinueRequest(ContinueCaseController ccv)
		{
			continueCaseController.close();
			this.mgr.OnNextFrameUpdate += ContinueAttempt;
			this.mgr.OnNextFrameUpdate += LoadBackgroundMusic;
		}
		
		/// <summary>
		/// Loads the saved project from the user folder, then either starts the case or shows the
		/// version warning first. Any exception falls back to the new-case path, whose
		/// StartNewAttempt deletes the save folder, so an unreadable save ends in a fresh start.
		/// </summary>
		private void ContinueAttempt(){
			Debug.Log("ContinueAttempt");

			try
			{
				DeserializeModules(serializeDataPath);
				if (!CheckCompatibility())
				{
					VersionControlWarning_Open();
				}
				else
				{
					StartCaseWithContinueData();
				}
				// The status is reset even while the version warning is still open.
				menuBar.Status = Status.NONE;
				menuBar.Status_Description = string.Empty;
				
			}catch(Exception e)
			{
				Debug.LogException(e);
				ContinueCase_StartNewRequest(continueCaseController);
			}
		}

		/// <summary>
		/// Compares the app's resource project with the loaded save, and equal versions pass.
		/// Otherwise either side may accept the other: an entry in a project's compatibility list
		/// for its own version that names the other version makes them compatible. App 2.1 and save
		/// 2.0 pass if the resource list holds {Version 2.1, CompatibleWith 2.0} or the saved list
		/// holds {Version 2.0, CompatibleWith 2.1}.
		/// </summary>
		private bool CheckCompatibility()
		{
			Debug.Log("CheckCompatibility");
			bool compatible = true;
			Debug.Log(string.Format("Comparing resource project version: [{0}] to project version: [{1}]",ProjectController.ResourceProject.version,project.version));
			if (ProjectController.ResourceProject.version != project.version)
			{
				compatible = false;
				for (int i = 0; i < ProjectController.ResourceProject.CompatibilityList.Count; i++)
				{
					if (ProjectController.ResourceProject.CompatibilityList[i].Version == ProjectController.ResourceProject.version &&
					    ProjectController.ResourceProject.CompatibilityList[i].CompatibleWith.Contains(project.version))
					{
						compatible = true;					
					}
				}

				for (int i = 0; i < project.CompatibilityList.Count; i++)
				{
					if (project.CompatibilityList[i].Version == project.version &&
					    project.CompatibilityList[i].CompatibleWith.Contains(ProjectController.ResourceProject.version))
					{
						compatible = true;			
					}
				}
			}
			return compatible;
		}
		
		/// <summary>
		/// Shared by the compatible path and the warning's submit. It builds controllers for the
		/// loaded models, opens them in continue mode and lets metrics resume.
		/// </summary>
		private void StartCaseWithContinueData()
		{
			InitalizeModuleControllers();
			
			OpenModuleControllers(true);
			if (this.metricsMan != null)
			{
				this.metricsMan.Continue();
			}			
		}
		
		/// <summary>
		/// The message shows the saved project's version first and the app's version second; the
		/// single item is an acknowledgment.
		/// </summary>
		private void VersionControlWarning_Open()
		{
			if(versionControlModel == null){
				versionControlModel = new ListSelectionModel();
			}
			versionControlModel.Title = "Save Data Warning";
			versionControlModel.Instruction = string.Format("Your saved data is not compatible with this version. Saved Data is version [{0}] and this is version [{1}]. If you choose to continue then it is possible some data will be lost.",project.version,ProjectController.ResourceProject.version);
			versionControlModel.SubmitButtonText = "Continue";
			versionControlModel.ShowBackButton = true;
					
			versionControlModel.ItemList = new List<ListSelectionItem>();
			
			versionControlModel.ItemList.Add(new ListSelectionItem("I understand.","n/a","I understand the risks."));
					
			if(versionControlController == null){
				versionControlController = new ListSelectionController(versionControlModel,null);
			}

            // Removing before adding keeps one subscription when the controller is reused.
            versionControlController.RequestSubmit -= VersionControlWarning_CloseRequest;
            versionControlController.RequestSubmit += VersionControlWarning_CloseRequest;
            versionControlController.RequestBack -= VersionControlWarning_BackRequest;
            versionControlController.RequestBack += VersionControlWarning_BackRequest;
					
			mgr.getTopWindow().insertSubWindowAt(versionControlController.view.TopWindow, 0);
			versionControlController.open();

		}

		/// <summary>
		/// Back returns to the continue prompt, where the user can still start over.
		/// </summary>
		private void VersionControlWarning_BackRequest(ListSelectionController sender){
			sender.close();
			ContinueCase_OpenRequest(continueCaseController);
		}

		/// <summary>
		/// Submitting accepts the mismatch and continues with the data ContinueAttempt already
		/// loaded.
		/// </summary>
		private void VersionControlWarning_CloseRequest(ListSelectionController sender){
			sender.close();
			StartCaseWithContinueData();
		}

		/// <summary>
		/// Shows the chooser only when more than one visible track group exists; its back button
		/// appears only if a course-section chooser was built. With exactly one group it is chosen
		/// automatically, and with none the current group is left as it is. In both cases selection
		/// closes at once and the new attempt is queued.
		/// </summary>
		private void TrackSelection_OpenRequest(TrackSelectionController sender)
		{
			Debug.Log("CyviNia.TrackSelectionOpenRequest");
			
			if (this.trackSelectionController != null && this.trackSelectionController.model.trackList.Count > 1)
			{
				mgr.getTopWindow().insertSubWindowAt(sender.view.TopWindow,0);
				sender.view.backButton.Show = (courseSectionSelectionController != null);
				sender.open();
			}
			else
			{
				if (this.trackSelectionController.model.trackList.Count == 1)
				{
					this.trackSelectionController.model.CurrentTrackGroup = this.trackSelectionController.model.trackList[0];
				}
				TrackSelection_CloseRequest(sender);
			}
		}
		
		/// <summary>
		/// Also the chooser's submit handler. The chosen group's rubric version is taken for the
		/// CastleSetup site, staging or production. For any other site, or with no group chosen,
		/// the session keeps its previous value. It is copied to the connection, then
		/// StartNewAttempt and the music are queued.
		/// </summary>
		private void TrackSelection_CloseRequest(TrackSelectionController sender)
		{
			Debug.Log("TrackSelectionRequestClose");

			if (this.trackSelectionController != null && 
				this.trackSelectionController.model != null &&
				this.trackSelectionController.model.CurrentTrackGroup != null)
			{
				switch (this.sable.site)
				{
					case CastleSetup.cogentSite.staging:
						session.rubric_version_id = this.trackSelectionController.model.CurrentTrackGroup.Staging_RubricVersionID;
						break;
					case CastleSetup.cogentSite.production:
						session.rubric_version_id = this.trackSelectionController.model.CurrentTrackGroup.Production_RubricVersionID;
						break;
				}
			}

			if(connection != null){
				connection.RubricVersionID = session.rubric_version_id;
			}

			this.mgr.OnNextFrameUpdate += StartNewAttempt;
			this.mgr.OnNextFrameUpdate += LoadBackgroundMusic;
		}

		/// <summary>
		/// Back returns to the course-section step, which may in turn go straight back to track
		/// selection.
		/// </summary>
		private void TrackSelection_BackRequest(TrackSelectionController sender)
		{
			sender.close();
			CourseSectionSelection_Open();
		}

		/// <summary>
		/// A chooser appears only for a connection whose role is "student" and whose sign-in reply
		/// lists more than one course section; everyone else goes straight to track selection.
		/// Non-students get an empty course section, while a student with one or no sections keeps
		/// the connection's current value.
		/// </summary>
		private void CourseSectionSelection_Open()
		{
			if (this.connection != null){
				if (this.connection.Role == "student" && 
				    this.connection.AuthenticationReply != null && 
				    this.connection.AuthenticationReply.available_course_sections != null && 
				    this.connection.AuthenticationReply.available_course_sections.Count > 1)
				{
					Debug.Log("CyviNia.CourseSectionSelection_Open");

					// Filled once per run from the sign-in reply. Each item shows the first
					// teacher name followed by the section name, so "Ada Lee" and "Period 2" give
					// "Ada Lee Period 2", or the section name alone when no teacher is listed. The
					// item UID is the section id.
					if (this.courseSectionModel == null)
					{
						courseSectionModel = new ListSelectionModel();
						courseSectionModel.Title = "Select your Class";
						courseSectionModel.Instruction = "You are enrolled in more than one class.\n Where should your work be submitted?";
						courseSectionModel.SubmitButtonText = "Next";
						courseSectionModel.ShowBackButton = false;

						courseSectionModel.ItemList = new List<ListSelectionItem>();
						if (connection != null && connection.AuthenticationReply != null)
						{
							for (int i = 0; i < connection.AuthenticationReply.available_course_sections.Count; i++)
							{
								cmSableAPI_v2.AuthPacketReply.CourseSection courseSection = connection.AuthenticationReply.available_course_sections[i];
								string teacherName = string.Empty;
								if (courseSection.teacher_fullname.Count > 0)
								{
									teacherName = courseSection.teacher_fullname[0]+" "+courseSection.name;
								}
								else
								{
									teacherName = courseSection.name;
								}

								courseSectionModel.ItemList.Add(new ListSelectionItem<cmSableAPI_v2.AuthPacketReply.CourseSection>(teacherName,courseSection.id,string.Empty,courseSection));
							}
						}
					}
					
					// Created, subscribed and attached to the top window only once; later calls
					// reopen the same view.
					if (this.courseSectionSelectionController == null)
					{
						this.courseSectionSelectionController = new ListSelectionController(courseSectionModel,null);
						this.courseSectionSelectionController.RequestSubmit +=  CourseSectionSelection_CloseRequest;
						this.mgr.getTopWindow().insertSubWindowAt(this.courseSectionSelectionController.view.TopWindow, 0);
					}
					
					this.courseSectionSelectionController.open();
				}
				else
				{
					if (this.connection.Role != "student"){
						this.connection.CourseSectionID = string.Empty;
					}
					TrackSelection_OpenRequest(trackSelectionController);
				}
			}
			else 
			{
				TrackSelection_OpenRequest(trackSelectionController);
			}
		}
		
		/// <summary>
		/// Stores the chosen section id on both the connection and the session before moving on to
		/// track selection.
		/// </summary>
		private void CourseSectionSelection_CloseRequest(ListSelectionController sender)
		{
			if (this.connection != null){
				this.connection.CourseSectionID = sender.model.CurrentItem.UID;
			}
			session.course_section_id = sender.model.CurrentItem.UID;
			sender.close();
			TrackSelection_OpenRequest(trackSelectionController);
		}

		/// <summary>
		/// Deletes the user's save folder, closes the choosers, loads every model from resources,
		/// applies the chosen track group and resets metrics. It then writes the new state before
		/// building and opening controllers. With a folder and a connection, that write copies
		/// session values from the connection, refilling the session DeserializeFreshModules
		/// replaced. An exception is logged and the remaining steps are skipped.
		/// </summary>
		private void StartNewAttempt(){
			try{
				cauSerializer.deleteDirectory(serializeDataPath); //clean out any previous data.
				
				if (this.trackSelectionController != null)
				{
					trackSelectionController.close();
				}
				
				if (courseSectionSelectionController != null)
				{
					courseSectionSelectionController.close();
				}
				DeserializeFreshModules();
				
				if (trackSelectionController.model.CurrentTrackGroup != null){
					setTracks(trackSelectionController.model.CurrentTrackGroup);
				}
				
				Debug.LogWarning("handleTrackSelectionControllerClose StartFresh");
				if (this.metricsMan != null)
				{
					this.metricsMan.StartFresh();
				}
				SerializeAllModules();
				
				menuBar.Status = Status.SAVED;
				menuBar.Status_Description = string.Empty;
				
				InitalizeModuleControllers();
				
				OpenModuleControllers();
				
				trackSelectionController.close();				
			}catch(Exception e){
				Debug.LogError(e.Message+": "+e.StackTrace);
			}
		}
		
		/// <summary>
		/// Loads a saved project and its models. Modules with SerializeOnSave read from the saved
		/// files, the rest from resources. A module that throws is logged and skipped, which leaves
		/// the field it would set unchanged.
		/// </summary>
		public void DeserializeModules(string deserializePath){
			Debug.LogWarning("DeserializeModules:"+deserializePath);
			project = ProjectController.loadProject(deserializePath);
			
			foreach (Module module in project.Module)
			{
				Debug.LogWarning("DeserializeModules "+module.Type+" "+module.Name+" "+module.PathToModelXML+", serializeOnSave: "+module.SerializeOnSave);
				try
				{
					cauSerializer.DeserializeMode mode = cauSerializer.DeserializeMode.FromFile;
					if (!module.SerializeOnSave)
					{
						mode = cauSerializer.DeserializeMode.FromResources;
					}
					// Case models are kept only when RunType is CaseModule; in other modes a case
					// module matches no branch.
					if (RunType == Module.PlayerType.CaseModule &&
					    (module.Type == Module.ModuleType.CaseModule || module.Type == Module.ModuleType.CaseModule_v2 || module.Type == Module.ModuleType.CaseModule_v3))
					{
						casestudy = module.deserializeModel(mode) as iCase;
					}
					else if (module.Type == Module.ModuleType.GuideModule || module.Type == Module.ModuleType.GuideModule_v2 || module.Type == Module.ModuleType.GuideModule_v3)
					{							
						guide = module.deserializeModel(mode) as iGuide;
					}
					else if (module.Type == Module.ModuleType.GlossaryModule)
					{
						glossary = module.deserializeModel(mode) as CyleTia.References.Glossary;
					}
					else if (module.Type == Module.ModuleType.PeriodicTableModule)
					{
						periodicTable = module.deserializeModel(mode) as PeriodicTableModel;
					}
					else if (module.Type == Module.ModuleType.SimModule)
					{
						sim = module.deserializeModel(mode) as CyleTia.Sim.Sim;
					}
				}
				catch(Exception e)
				{
					Debug.LogError(module.Name+"-"+e.Message+"\n"+e.StackTrace);
				}
			}

			// With a non-empty path the session info is read back and pushed into the connection,
			// restoring the attempt, course section and rubric version.
			if (deserializePath != string.Empty)
			{
				session = cauSerializer.deserializeFromFile<cmSessionInfo>(deserializePath+"/sessionInfo.xml");
				if (connection != null && session != null){
					connection.assignAssignmentID(session.assignment_attempt);
					connection.CourseSectionID = session.course_section_id;
					if (connection != null){
						connection.RubricVersionID = session.rubric_version_id;
					}
				}
			}

			// Audio settings in the save replace the current ones. A save without them gets the
			// current settings added, so the next save stores them.
			AudioConfiguration audioConfig = project.getConfig<AudioConfiguration>();
			if (audioConfig != null){
				menuBar.AudioConfig = audioConfig;
			}else if (menuBar.AudioConfig != null){
				project.appendConfig(menuBar.AudioConfig);
			}

			// Updaters run last, on the fully loaded project.
			applyProjectUpdater(project);
		}


		/// <summary>
		/// Creates every class derived from ProjectUpdater through its parameterless constructor
		/// and applies those that report themselves valid for the project. After an update the
		/// index is reset so the list is walked again. Each updater's validToApply must become
		/// false once it has been applied, or the loop never ends.
		/// </summary>
		public static void applyProjectUpdater(Project project){
			List<Type> projectUpdaterTypes = SerializationInfo.InheritableClassesFrom(typeof(ProjectUpdater));
			for (int i = 0; i < projectUpdaterTypes.Count; i++)
			{
				ProjectUpdater updater = Activator.CreateInstance(projectUpdaterTypes[i]) as ProjectUpdater;

				if (updater != null){
					Debug.Log("Found ProjectUpdater: "+updater.GetType());	
					if (updater.validToApply(project)){
						Debug.Log("Apply ProjectUpdater: "+updater.GetType());	
						updater.applyUpdate(project);
						i = 0;
					}
				}
			}
		}

		/// <summary>
		/// Starts from the app's resource project and loads every model from resources. The session
		/// is replaced inside the loop, so it is reset once per module; with no modules the old
		/// session stays.
		/// </summary>
		public void DeserializeFreshModules(){
			project = ProjectController.ResourceProject;

			foreach (Module module in project.Module)
			{
				Debug.LogWarning("Deserialize "+module.Type+" "+module.Name);
				try
				{
					if (RunType == Module.PlayerType.CaseModule &&
					    (module.Type == Module.ModuleType.CaseModule || module.Type == Module.ModuleType.CaseModule_v2 || module.Type == Module.ModuleType.CaseModule_v3))
					{						
						casestudy = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as iCase;
					}
					else if (module.Type == Module.ModuleType.GuideModule || module.Type == Module.ModuleType.GuideModule_v2 || module.Type == Module.ModuleType.GuideModule_v3)
					{							
						guide = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as iGuide;
					}
					else if (module.Type == Module.ModuleType.GlossaryModule)
					{
						glossary = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as CyleTia.References.Glossary;
					}
					else if (module.Type == Module.ModuleType.PeriodicTableModule)
					{
						periodicTable = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as PeriodicTableModel;
					}
					else if (module.Type == Module.ModuleType.SimModule)
					{
						sim = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as CyleTia.Sim.Sim;
					}
				}
				catch(Exception e)
				{
					Debug.LogError(module.Name+"-"+e.Message+"\n"+e.StackTrace);
				}
				
				session = new cmSessionInfo();
			}
		}
		

		/// <summary>
		/// Builds controllers for the models loaded by one of the deserialize methods, according to
		/// RunType. In guide mode the glossary is optional and the guide controller is always
		/// built. In case mode glossary, periodic table and guide are optional, and the case
		/// controller is linked to those that exist. Guide and case controllers send save requests
		/// to Module_RequestSerialization.
		/// </summary>
		public void InitalizeModuleControllers()
		{
			if (RunType == Module.PlayerType.GuideModule)
			{
				if(this.glossary != null)
				{
					glossaryController = new GlossaryController(this.glossary,mgr);
					glossaryController.load();
					glossaryController.requestOpen += Glossary_OpenRequest;
					glossaryController.requestClose += Glossary_CloseRequest;
				}
				guideController = new GuideController(this.guide,mgr);
				guideController.Handle_RequestSerialization += this.Module_RequestSerialization;
				guideController.load();
			}
			else if (RunType == Module.PlayerType.CaseModule)
			{	
				if(this.glossary != null)
				{
					glossaryController = new GlossaryController(this.glossary,mgr);
					glossaryController.load();
					glossaryController.requestOpen += Glossary_OpenRequest;
					glossaryController.requestClose += Glossary_CloseRequest;
				}
                if (this.periodicTable != null)
                {
                    periodicTableController = new PeriodicTableController(this.periodicTable, mgr, periodicTablePrefix);
                    periodicTableController.load();
                    periodicTableController.requestOpen += PeriodicTable_OpenRequest;
                    periodicTableController.requestClose += PeriodicTable_CloseRequest;
                }
				if (this.guide != null)
				{
					guideController = new GuideController(this.guide,mgr);
					guideController.Handle_RequestSerialization += this.Module_RequestSerialization;
					guideController.load();
				}
				casestudyController = new CaseStudyController(this.casestudy,mgr);
				casestudyController.Handle_RequestSerialization += this.Module_RequestSerialization;
				casestudyController.load();
				
				if(this.guideController != null)
				{
					casestudyController.GuideController = this.guideController;
				}
				
				if(this.glossaryController != null)
				{
					casestudyController.GlossaryController = this.glossaryController;					
				} 
			}
			else if (RunType == Module.PlayerType.GlossaryModule)
			{
				// The standalone glossary and periodic table modes subscribe only to open
				// requests.
				glossaryController = new GlossaryController(this.glossary,mgr);
				glossaryController.load();
				glossaryController.requestOpen += Glossary_OpenRequest;
			}
			else if (RunType == Module.PlayerType.PeriodicTableModule)
			{
				periodicTableController = new PeriodicTableController(this.periodicTable,mgr,periodicTablePrefix);
				periodicTableController.load();
				periodicTableController.requestOpen += PeriodicTable_OpenRequest;
			}
			else if (RunType == Module.PlayerType.SimModule)
			{
				this.simController = new SimController(this.sim, this.mgr);
				this.simController.load();
			}

			// These events are static and shared by every module controller, so a page change or
			// close in any of them runs the sim cleanup.
			ModuleController.OnPageChange_All += ModuleController_CleanUpEvent;
			ModuleController.OnClose_All += ModuleController_CleanUpEvent;
		}

		private void ModuleController_CleanUpEvent(ModuleController sender, ModuleController.ModuleControllerDelegateArgs args)
		{
			unloadUnrequiredSims();
		}

		/// <summary>
		/// Collects the object paths whose sims must stay loaded, lets SimManager unload the rest,
		/// then asks Unity to free unused assets. Guide, glossary and case models count only while
		/// their controller is open, and any other model always counts. Each tracked model also
		/// keeps its current page if that page is loaded, using the referenced page for a PageRef.
		/// </summary>
		private void unloadUnrequiredSims()
		{
			List<ObjectPath> requiredPaths = new List<ObjectPath>();
			for (int i = 0; i < project.Module.Count; i++)
			{
				if(project.Module[i].ModuleModel != null)
				{
					if(project.Module[i].ModuleModel is iGuide)
					{
						if(guideController.isOpen)
						{
							requiredPaths.Add(PathUtility.getPath(project.Module[i].ModuleModel));
						}
					}
					else if(project.Module[i].ModuleModel is CyleTia.References.Glossary)
					{
						if(glossaryController.isOpen())
						{
							requiredPaths.Add(PathUtility.getPath(project.Module[i].ModuleModel));
						}
					}
					else if(project.Module[i].ModuleModel is iCase)
					{
						if(casestudyController.isOpen())
						{
							requiredPaths.Add(PathUtility.getPath(project.Module[i].ModuleModel));
						}
					}
					else
					{
						requiredPaths.Add(PathUtility.getPath(project.Module[i].ModuleModel));
					}
					
					if(project.Module[i].ModuleModel is TrackedModuleModel)
					{
						TrackedModuleModel trackedModel = project.Module[i].ModuleModel as TrackedModuleModel;
						iPage currentPage = null;
						// Skips models with no current page, a UID that does not resolve, or a
						// page that is not loaded.
						if (trackedModel.CurrentPageID != string.Empty && trackedModel.tryGetPageByUID(trackedModel.CurrentPageID, out currentPage) && currentPage.IsLoaded)
						{
							if(currentPage is PageRef)
							{
								requiredPaths.Add(PathUtility.getPath(trackedModel as ModuleModel,(currentPage as PageRef).Page));
							}
							else
							{
								requiredPaths.Add(PathUtility.getPath(trackedModel as ModuleModel,currentPage));
							}
						}
					}
				}
			}
			SimManager.unloadUnrequiredSims(requiredPaths);
			Debug.Log("CyviNia.UnloadUnused before");
			UnityEngine.Resources.UnloadUnusedAssets();
		}

		
		/// <summary>
		/// Saves immediately. The flag is cleared inside action_serialize, so it only stays set if
		/// that call did not complete or the save was refused.
		/// </summary>
		private void Module_RequestSerialization(ModuleController sender, ModuleController.ModuleControllerDelegateArgs args)
		{
			Debug.LogError("<color=green> Module_RequestSerialization</color>");
			flag_Serialize = true;
			action_serialize();
		}

		/// <summary>
		/// Clears the pending flag before saving, so a save refused for the directory lock sets it
		/// again and Update retries. Every call arms the auto-sync check for the next frame, even
		/// after a refused save.
		/// </summary>
		private void action_serialize()
		{
			Debug.LogError("<color=green> action_serialize</color>");
			flag_Serialize = false;
			SerializeAllModules();
			
			this.flag_test_triggerAutoSync = true;
		}
		
		/// <summary>
		/// Opens only the main controller for RunType, which InitalizeModuleControllers must have
		/// built; continueAttempt reaches the case controller alone. The status is set to saved
		/// afterwards.
		/// </summary>
		public void OpenModuleControllers(bool continueAttempt = false)
		{
			if(RunType == Module.PlayerType.GuideModule)
			{
				guideController.open();
			}
			else if (RunType == Module.PlayerType.CaseModule)
			{	
				casestudyController.open(continueAttempt);
				
			}
			else if (RunType == Module.PlayerType.GlossaryModule)
			{
				glossaryController.open();
			}
			else if (RunType == Module.PlayerType.PeriodicTableModule)
			{
				periodicTableController.open();
			}
			else if (RunType == Module.PlayerType.SimModule)
			{
				simController.open();
			}

			menuBar.Status = Status.SAVED;
			menuBar.Status_Description = string.Empty;
		}
		
		/// <summary>
		/// Presses the case's glossary toggle, notifies the case and guide models, then opens the
		/// glossary at referenceID. Glossary_CloseRequest reverses the same steps.
		/// </summary>
		private void Glossary_OpenRequest(string referenceID)
		{
			if (casestudyController!= null)
			{
				this.casestudyController.SetGlossaryButtonToggle(true);
			}
			
			if(casestudy != null)
			{
				this.casestudy.distribute_onGlossaryOpen();
			}

			if (guide != null)
			{
				this.guide.distribute_onGlossaryOpen();
			}
			this.glossaryController.open();
			this.glossaryController.GoToEntry(referenceID);
		}
		
		private void Glossary_CloseRequest ()
		{
			if (casestudyController != null)
			{
				this.casestudyController.SetGlossaryButtonToggle(false);
			}
			
			if(casestudy != null)
			{
				this.casestudy.distribute_onGlossaryClose();
			}

			if (guide != null)
			{
				this.guide.distribute_onGlossaryClose();
			}

			this.glossaryController.close();
		}
		
		
		/// <summary>
		/// Follows the glossary handlers, without notifying the models.
		/// </summary>
		private void PeriodicTable_OpenRequest(string referenceID)
		{
			if (casestudyController!= null)
			{
				this.casestudyController.SetPeriodicTableButtonToggle(true);
			}
			this.periodicTableController.open();
			this.periodicTableController.GoToEntry(referenceID);
		}
		
		private void PeriodicTable_CloseRequest ()
		{
			if (casestudyController!= null)
			{
				this.casestudyController.SetPeriodicTableButtonToggle(false);
			}
			
			this.periodicTableController.close();
		}


        /// <summary>
        /// The readiness value tryToQuit returns is not used here.
        /// </summary>
        private void Menu_RequestQuit(MenuBarView sender)
        {
            Debug.Log("quitController.open()");
            tryToQuit();
        }

        /// <summary>
        /// Only a REQUEST_SYNC status starts a sync; other statuses are ignored.
        /// </summary>
        private void Menu_OnRequestSave(MenuBarController c, Status s)
        {
            if (s == Status.REQUEST_SYNC)
            {
                triggerSync();                
            }
        }

        /// <summary>
        /// Runs on the frame after a save and syncs when more time than AutoSyncAfter has passed
        /// since the last sync started. With a five-minute interval and a sync at 10:00, a save at
        /// 10:03 leaves REQUEST_SYNC for the menu, while a save at 10:06 syncs.
        /// </summary>
        private void test_triggerAutoSync()
        {
            if (cloudSyncConf == null) {  cloudSyncConf = project.getConfig<CloudSyncConfiguration>(); }
            if (cloudSyncConf == null) {
                cloudSyncConf = new CloudSyncConfiguration();
                project.appendConfig(cloudSyncConf);
            }

            flag_test_triggerAutoSync = false; 
            Debug.Log(string.Format("{0} - {1} > {2}", DateTime.Now.ToString(), lastSync.ToString(), cloudSyncConf.AutoSyncAfter.ToString()));
            if (DateTime.Now - lastSync > cloudSyncConf.AutoSyncAfter){
                triggerSync();
            }
        }

        /// <summary>
        /// Starts a cloud upload only when the save manager reports it is ready. lastSync is
        /// updated whether or not the start succeeds, so a failed start also resets the auto-sync
        /// interval. Without cloud saves, or when the manager is not ready, the status is set to
        /// SYNCED.
        /// </summary>
        private void triggerSync()
        {
            if (cloudSaves != null && cloudSaves.requestManager != null && cloudSaves.requestManager.ReadyToCloudSave)
            {
                flag_SavedWhileSyncing = false;
                bool success = cloudSaves.requestManager.InitiateCloudSave();
                lastSync = DateTime.Now;

                if (!success){
                    menuBar.Status = Status.ERROR;
                }
                else{
                    menuBar.Status = Status.CLOUD_SYNCING;
                }
                
                menuBar.Status_Description = cloudSaves.requestManager.StatusMessage;
            }
            else
            {
                menuBar.Status = Status.SYNCED;
                menuBar.Status_Description = string.Empty;
            }
        }

        /// <summary>
        /// Statuses other than these two leave the status as it is but still replace its
        /// description with the message.
        /// </summary>
        private void SaveRequest_OnStatusChange(SaveRequestManager.SaveRequestStatus status, string message)
        {
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
                // A save made while the sync ran may not be in the upload: the menu offers a sync for it.
                menuBar.Status = flag_SavedWhileSyncing ? Status.REQUEST_SYNC : Status.SYNCED;
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
            {
                menuBar.Status = Status.ERROR;
            }
            menuBar.Status_Description = message;
        }

		/// <summary>
		/// Disposes each module controller that was created and closes every sim.
		/// </summary>
		public void DestroyControllers()
		{
			if(casestudyController != null)
			{
				casestudyController.Dispose();
			}
			if(guideController != null)
			{
				guideController.Dispose();
			}
			if(glossaryController != null)
			{
				glossaryController.Dispose();
			}
			if (simController != null)
			{
				simController.Dispose();
			}
			if (periodicTableController != null)
			{
				periodicTableController.Dispose();
			}
			SimManager.CloseAllSims();
		}
		
		public void OnApplicationPause()
		{
            if (quitController != null && !quitController.QuitInProgress)
			{
				

            }
		}

		/// <summary>
		/// Unity calls this when the app is asked to quit. Until the quit controller has a quit in
		/// progress, the request is cancelled and the menu's exit window opens instead.
		/// </summary>
		public void OnApplicationQuit()
		{
            if (quitController != null && !quitController.QuitInProgress)
            {
                menuBarController.OpenExitWindow();
                Application.CancelQuit();
            }
		}


        /// <summary>
        /// On the first call it hands the quit controller every controller field, including ones
        /// never built and so null, plus the cloud save manager when cloud saves exist, then opens
        /// it. Later calls while a quit is in progress only return ReadyToQuit.
        /// </summary>
        private bool tryToQuit()
        {
            if (!quitController.QuitInProgress)
            {
                quitController.Model.Controllers.Add(this.casestudyController);
                quitController.Model.Controllers.Add(this.guideController);
                quitController.Model.Controllers.Add(this.glossaryController);
                quitController.Model.Controllers.Add(this.loginController);
                quitController.Model.Controllers.Add(this.continueCaseController);
                quitController.Model.Controllers.Add(this.simController);
                quitController.Model.Controllers.Add(this.periodicTableController);
                quitController.Model.Controllers.Add(this.quitController);
                if (cloudSaves != null)
                {
                    quitController.Model.SaveRequestManager = this.cloudSaves.requestManager;
                }
                quitController.open();

                Debug.Log("quitController.open()");
            }

            return quitController.ReadyToQuit;
        }

        private void listenForAnchor_Button(cuiButton sender, string phrase)
        {
            listenForAnchor(phrase);
        }

        private void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {
            listenForAnchor(phrase);
        }

        /// <summary>
        /// The test is Contains, so the whole phrase is passed on even when the prefix is not at
        /// its start. Other phrases, such as glossary or periodic-table links, are ignored here.
        /// </summary>
        private void listenForAnchor(string phrase)
        {
            if (phrase.Contains(CyviNia.HttpURL_Prefix) || phrase.Contains(CyviNia.HttpsURL_Prefix))
            {
                Debug.Log("Open URL through Application: " + phrase);
                Application.OpenURL(phrase);
            }
        }

		
		/// <summary>
		/// The case's time is used before the guide's. The method returns true whenever either
		/// model exists, even if the stored string fails to parse, in which case time is the
		/// default DateTime. With neither model it returns false.
		/// </summary>
		public bool getLastSerializationTime(out DateTime time)
		{
			if (casestudy != null)
			{
				DateTime.TryParse(this.casestudy.LastSerializationDateTime,out time);
				return true;
			}
			else if (guide != null)
			{
				DateTime.TryParse(this.guide.LastSerializationDateTime,out time);
				return true;
			}
			
			time = new DateTime();
			return false;
		}
		
		
		/// <summary>
		/// Writes the project and session info into the user's save folder. When a cloud save
		/// manager exists it must grant the directory lock first; a refusal skips the save and sets
		/// flag_Serialize so Update tries again. With an empty folder path nothing is written, but
		/// the menu status still changes.
		/// </summary>
		public void SerializeAllModules()
		{
			if(cloudSaves != null && cloudSaves.requestManager != null )
            {
                Debug.Log("cloudSaves.requestManager.ReadyToCloudSave: " + cloudSaves.requestManager.ReadyToCloudSave);
            }
            if (cloudSaves == null || cloudSaves.requestManager == null || cloudSaves.requestManager.tryLockDirectory(this))
			{
                Debug.LogError("SerializeAllModules now ");

                if (serializeDataPath != string.Empty)
				{
                    Debug.LogError("SerializeAllModules: "+serializeDataPath);
                    Dictionary<string, XmlNode> packets = new Dictionary<string, XmlNode>();
                    
                    System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                    // The first timing brackets no work; s2 times the project save and s3 the
                    // session-info write.
                    sw.Start(); sw.Stop(); string s0 = sw.ElapsedMilliseconds.ToString(); sw.Reset();
                    sw.Start(); ProjectController.saveProject(project, serializeDataPath); sw.Stop(); string s2 = sw.ElapsedMilliseconds.ToString(); sw.Reset();
                    sw.Start(); RequestSerializeAssignID(metricsMan); sw.Stop();string s3 = sw.ElapsedMilliseconds.ToString();sw.Reset();
                                        
                    if (cloudSaves != null && cloudSaves.requestManager != null)
                    {
                        // The lock is released right after writing, before the status update.
                        cloudSaves.requestManager.tryUnlockDirectory(this);
                    }
	                Debug.LogWarning(string.Format("<color=blue>SerializeAllModules: {0} \nSaveProject {1}ms\n ModuleSerialization {2}ms\n AssignID: {3}ms</color>",serializeDataPath,s0,s2,s3));
                }
				// A sync already running keeps its status and offers a sync for the new save once
				// it ends. Otherwise the menu bar offers a sync for the new save now.
				if (menuBar.Status != Status.CLOUD_SYNCING)
				{
					menuBar.Status = Status.REQUEST_SYNC;
					menuBar.Status_Description = string.Empty;
				}
				else
					flag_SavedWhileSyncing = true;
			}
			else
			{
				Debug.LogError("skip serialization");
				flag_Serialize = true;
			}
		}
		
		
		/// <summary>
		/// Copies the connection's attempt, token, course section and rubric version into the
		/// session and writes sessionInfo.xml; metrics also trigger it. Without a folder or
		/// connection nothing is written, and the error is logged only when authentication is on.
		/// </summary>
		private void RequestSerializeAssignID(MetricManager mM)
		{
			if (serializeDataPath != string.Empty && connection != null)
			{
				session.assignment_attempt = connection.AssignmentID;
				session.token = connection.SessionToken;
				session.course_section_id = connection.CourseSectionID;
				if (connection != null){
					session.rubric_version_id = connection.RubricVersionID;
				}
				// A new attempt has just deleted the user folder when metrics ask for this.
				cauSerializer.serializeToFile(session,serializeDataPath+"/"+"sessionInfo.xml", null, true);
			}
			else if (runAuth)
			{
				Debug.LogError("Cannot serialize sessionInfo. Path or Conneciton is null");
			}
		}
		
		public AssetBundleController AssetBundleController
		{
			get
			{
				return assetBundleController;
			}
		}
		public MenuBarController MenuBarController
		{
			get
			{
				return menuBarController;
			}
		}
		public LoginController LoginController
		{
			get
			{
				return loginController;
			}
		}
		
		public ContinueCaseController ContinueCaseController
		{
			get
			{
				return continueCaseController;
			}
		}
		
		public PeriodicTableController PeriodicTableController
		{
			get
			{
				return periodicTableController;
			}
		}		
		public CloudSaveController CloudSaveController
		{
			get
			{
				return cloudSaves;
			}
		}	
		
		public QuitController QuitController
		{
			get
			{
				return quitController;
			}
		}
	}


}
