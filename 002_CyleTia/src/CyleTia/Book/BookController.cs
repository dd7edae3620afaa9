/*
 * Drives a book reader. On start it sizes the window manager's viewport, registers custom UI
 * factories, loads text tables and the book, then builds the login, table of contents, page and
 * menu bar views and wires their events to handlers here. CurrentBook loads the book lazily into a
 * static field, and the handlers then read that field directly, so CurrentBook must be read first.
 * Every page change ends in gotoPage(Page), which swaps the page the book view shows. The first
 * quit request is intercepted so the book and every view are disposed before the application
 * exits.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;
using Castle.Utilities;
using Castle.Serialization;
using Castle.Units;

using System.Reflection;
using System.Xml.Serialization;
using System.IO;

using CyleTia.View.MenuBar;

namespace CyleTia.Book{
	public class BookController : MonoBehaviour{
		/// <summary>
		/// Each started controller adds itself here in Start and removes itself in OnDestroy.
		/// </summary>
		public static List<BookController> inst = new List<BookController>();

		//Static reference to the book, is cleared OnDestroy, so that restarting the app will always load new data.
		private static Book currentBook = null;
		/// <summary>
		/// Loads on first read from the current project's modules. With several book modules, each
		/// is deserialized and initialized in turn and the last one is kept. With none, the result
		/// stays null and the search runs again on the next read.
		/// </summary>
		public static Book CurrentBook {
			get{ 
				if(currentBook==null){

					foreach(Module module in ProjectController.CurrentProject.Module){
						if(module.Type==Module.ModuleType.BookModule){
							currentBook = cauSerializer.deserializeFromResources<Book>(module.PathToModelXML);
							currentBook.init();
						}
					}
				}
				return currentBook;
			}
		}
		
		public static string getBookXMLResourcePath(){
			return "Configs/book";
		}
		
		public static string getBookXSDPath(){
			return System.IO.Path.Combine (Application.dataPath, "BookEditor/Configs/Schemas/book.xsd");
		}
		
		public static string getBookGuidelinesPath(){
			return System.IO.Path.Combine (Application.dataPath, "BookEditor/Configs/Guidelines/bookGuidelines.xml");
		}
		
		
		
		public cuiWindowManagerMulti_Unity3DOrtho mgr;
		public CastleSetup sable;

		/// <summary>
		/// listenForAnchor matches picked anchor phrases against these prefixes.
		/// </summary>
		public const string PageURL_Prefix = "page://";
		public const string HttpURL_Prefix = "http://";
		public const string HttpsURL_Prefix = "https://";

		public int StartPage =0;


		private cuiTexturedWindow tocBackground;

		private BookView bookview;
		private TOCView tocView;
		private MenuBarView menuView;

		private LaunchView launchView;
		
		
		private cmWebConnection_SableAPI_v2 connection;
		public bool runAuth = true;
		private bool tryQuit = false;
		private int waitToQuit = 0;
		
		void Start () {
			inst.Add(this);
			connection = (cmWebConnection_SableAPI_v2)sable.castleConnection;

			// The viewport leaves 36 pixels of screen height out and starts the region 18 pixels
			// in, so an 18-pixel band stays at top and bottom. On a 1024x768 screen the region is
			// 1024x732 at y 18 and the center is (512,366).
			mgr.Viewport.Resolution = new Vector2i(Screen.width,Screen.height);
			mgr.Viewport.ScreenSize = new Vector2i(Screen.width,Screen.height-36);
			mgr.Viewport.ViewportRegion = new Regioni(0, 18,Screen.width, Screen.height-36);
			mgr.Viewport.CastleSpaceCenter = new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x*0.5f), (int)(mgr.Viewport.ViewportRegion.Size.y*0.5f));

			
			Debug.Log("Loading: " + getBookXMLResourcePath());
			// Runs before any view below is created, so factories registered by custom UI classes
			// exist when those windows are built.
			detectCustomUIClasses ();
			
			dtManager.loadSourceFromResource("BookEditor/Resources/Data/defaultPageText.xml");
			dtManager.loadSourceFromResource("Libraries/MenuBar/Resources/Layouts/LayoutPaths.xml");

			// Reading CurrentBook here is what loads the book. The code after this uses the
			// currentBook field directly and would see null without this read.
			Debug.Log("Loading: " + CurrentBook.Name);

			//make UI
			launchView = new SimpleLoginView();
			launchView.onLoginRequest += login;
			launchView.onAccountCreateRequest += launchBrowser;


			tocBackground = cuiTexturedWindow.makeTexturedWindow(null, string.Empty);
			tocBackground.RelativeSize = new Vector2f(1,1);
			
			
			tocView = new TOC_ProgressBarView(TOC_ProgressBarView.generateSectionList( currentBook ));
			tocView.onChangeChapter += tocChangeChapters;
			tocView.onChangePage += tocPickPage;
			// A book with no chapters leaves the table of contents with no chapter open.
			if(currentBook.Chapters.Count>0){
				tocView.openChapter( currentBook.Chapters[0] );
			}


			bookview = new SimpleBookView();

			bookview.onNextPageTurn += requestNextPage;
			bookview.onPreviousPageTurn += requestPrevPage;


			menuView = new SimpleMenuBarView_Desktop();
			// openTOCView does not change ContextButton, so the menu bar starts with no context
			// button.
			menuView.ContextButton = MenuBarView_ContextButton.NONE;
			menuView.RequestQuit += menuRequestQuit;
			menuView.RequestTOC += menuRequestTOC;
			menuView.RequestBack += menuRequestBack;



			mgr.addTopWindow(launchView.TopWindow);
			mgr.addTopWindow(bookview.TopWindow);
			mgr.addTopWindow(tocView.TopWindow);
			mgr.addTopWindow(menuView.TopWindow);
			// This is a static event, so anchors picked in any text control reach this controller.
			cuiTextControl.onAllAnchorPick += listenForAnchor;


			// openTOCView hides the login view, so startup shows the table of contents first.
			openTOCView();
		}

		void menuRequestBack(MenuBarView sender)
		{
			openPageView ();
		}

		void menuRequestTOC(MenuBarView sender)
		{
			openTOCView();
			menuView.ContextButton = MenuBarView_ContextButton.BACK;
			// Reads the book view's current page, so this expects a page to have been shown
			// already.
			tocView.openChapter( bookview.CurrentPage.Chapter );
			tocView.focusPage( bookview.CurrentPage );
		}
		
		void menuRequestQuit(MenuBarView sender)
		{
			startToQuit();
		}
		
		/// <summary>
		/// Disposes the book and all views and drops the static book and the connection. It sets
		/// tryQuit before Application.Quit, so the OnApplicationQuit call that follows lets the
		/// exit through.
		/// </summary>
		void startToQuit()
		{
			bookview.CurrentPage = null;
			
			//sneakily flush the statically stored book
			currentBook.Dispose();
			bookview.Dispose();
			tocView.Dispose();
			menuView.Dispose();
			launchView.Dispose();
			
			
			currentBook = null;
			connection = null;
			
			mgr.destroyAllWindows ();
			
			System.GC.Collect();
			tryQuit= true;
			Application.Quit();
		}
		void OnDestroy(){
			inst.Remove (this);
		}
		
		public void OnApplicationQuit(){
			// The first quit request is cancelled and turned into a full teardown; startToQuit
			// then quits again with tryQuit set.
			if(!tryQuit){
				Application.CancelQuit ();
				startToQuit();
			}
		}
		
		
		
		//Chapter is selected (by button or arrow keys)
		private void tocChangeChapters(TOCView sender, int chapterNum){
			// Out-of-range or page-less chapters clear the preview. Otherwise the preview shows
			// the chapter's own Page window if it has one, and its first page if not.
			if(chapterNum<currentBook.Chapters.Count && currentBook.Chapters[ chapterNum ].Pages.Count>0){
				if(currentBook.Chapters[ chapterNum ].Page!=null){
					sender.Content = currentBook.Chapters[ chapterNum ].Page.TopWindow;
				}else{
					sender.Content = currentBook.Chapters[ chapterNum ].Pages[0].TopWindow;
					
				}
			}else{
				sender.Content = null;
			}
		}
		
		private void tocPickPage(TOCView sender, int chapterNum, int pageNum){
			// The page is set before the page view is shown.
			gotoPage ( chapterNum, pageNum );
			openPageView ();
		}
		
		private void openLaunchView (){
			tocView.TopWindow.Show=false;
			bookview.TopWindow.Show=false;
			launchView.TopWindow.Show=true;

			// The menu bar auto-hides only while a page is shown.
			menuView.AutoHide=false;
			menuView.ContextButton = MenuBarView_ContextButton.NONE;
		}

		private void openPageView (){
			tocView.TopWindow.Show=false;
			bookview.TopWindow.Show=true;
			launchView.TopWindow.Show=false;
			menuView.AutoHide=true;
			menuView.ContextButton = MenuBarView_ContextButton.TOC;
		}

		private void openTOCView (){
			bookview.TopWindow.Show=false;
			tocView.TopWindow.Show=true;
			launchView.TopWindow.Show=false;
			menuView.AutoHide=false;
			menuView.show ();
		}
		
		
		private void requestNextPage(BookView sender){
			// Pages are numbered across the whole book. At either end tryGetPage fails and the
			// turn is ignored.
			gotoPage( sender.CurrentPage.PageNumber+1 );
		}
		
		private void requestPrevPage(BookView sender){
			gotoPage( sender.CurrentPage.PageNumber-1 );
		}
		
		/// <summary>
		/// An unknown chapter and page pair leaves the current page unchanged.
		/// </summary>
		private void gotoPage(int chapterIndex, int pageIndex){
			Page target=null;
			if(currentBook.tryGetPage(chapterIndex,pageIndex,out target)){
				gotoPage(target);
			}
		}
		
		private void gotoPage(int pageNumber){
			Page target=null;
			if(currentBook.tryGetPage(pageNumber, out target)){
				gotoPage(target);
			}
		}
		
		private void gotoPage(Page page){
			/* STEP 1 */
			
			//this makes it so that frames don't restart from the beginning when you view them repeatedly or leave and come back
			Page lastPage = bookview.CurrentPage;
			
			//2nd check to make sure that the next page doesn't destroy itself...Also fixes exceptional behavior for running out of texture space.
			if(lastPage!=null && lastPage!=page){ 
				// Picking the same page again skips the destroy, so its window stays alive for the
				// assignment below.
				lastPage.destroyTopWindow();
			}
			
			/* STEP 2 */
			
			//the bookview now looks at it's images and changes it's tweens to match the new page.
			bookview.CurrentPage = page;
			
			//book view registers new Page..
			/* STEP 3 */

			caResourcePool.unloadUnused();
		}
		
		private void listenForAnchor(cuiTextControl sender, int index, string phrase){
			if(phrase.Contains(PageURL_Prefix)){
				string value = phrase.Substring (PageURL_Prefix.Length);
				Page target=null;
				if (currentBook.tryGetPage (value, out target)) {
					openPageView ();
					gotoPage(target);
				}
			}


			Debug.Log ("phrase:"+phrase);
			if(phrase.Contains(HttpURL_Prefix) || phrase.Contains(HttpsURL_Prefix)  ){
				Debug.Log ("hit http:"+phrase);
				Application.OpenURL(phrase);
			}
		}
		
		
		private void login(LaunchView view, string user, string pass){


			// Removing before adding keeps this handler subscribed once, however many times login
			// is tried.
			connection.onAuthentication -= authenticationHandler;
			connection.onAuthentication += authenticationHandler;

			launchView.Message = "Attempting to Login...";
			// The fields stay disabled until authenticationHandler receives any state other than
			// success.
			launchView.EnableLoginFields = false;
			connection.startAuthenication(user, pass);
		}


		private void launchBrowser(LaunchView view){

			// The account-create request opens the connection's forgot-password URL.
			Application.OpenURL(connection.ForgotPasswordURL);
		}

		private void authenticationHandler(cmWebConnectionInterface sender, cmWebConnectionState state)
		{
			Debug.Log ("returned login " + state.ToString ());
			
			// Only success leaves the login fields disabled. A server lookup failure shows the
			// connection's last error, and every other state shows the invalid-credentials message
			// with a link.
			if(state == cmWebConnectionState.AUTH_SUCCESS)
			{
				launchView.Message = "Successful Login";
				openTOCView();
			}else if(state == cmWebConnectionState.AUTH_FAILED){
				launchView.EnableLoginFields = true;
				launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
			}else if(state == cmWebConnectionState.CANNOT_FIND_SERVER){
				launchView.EnableLoginFields = true;
				launchView.Message = "Connection Error: " + connection.LastError;
			}else{
				launchView.EnableLoginFields = true;
				launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
			}
			Debug.Log ("returned login DONE");
		}
		
		public void detectCustomUIClasses(){
			Assembly asmb = Assembly.GetExecutingAssembly();
			
			
			foreach( System.Reflection.Module module in asmb.GetModules()){
				
				foreach( System.Type classType in module.GetTypes() ){
					
					//detect custom UI Classes.  They are expected to have static method "registerFactoryMethod"
					//cuiWindowFactory will throw an error if your method exists but your not doing it right.
					if(classType.GetMethod("registerFactoryMethod")!=null){
						// GetMethod matches by name among public methods, and this call passes no
						// target and no arguments, so the method must be public, static and
						// parameterless.
						classType.InvokeMember("registerFactoryMethod",  BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, null, null);
					}
				}
			}
		}
	}
}
