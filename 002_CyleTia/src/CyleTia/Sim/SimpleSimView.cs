/*
 * Loads the SimpleSimView layout as its top window and holds a Sim and a UID that a controller
 * assigns; Dispose destroys the top window.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using CyleTia.Guide;

namespace CyleTia.Sim
{
	public class SimpleSimView : PageView_Base, SimView, System.IDisposable
	{
		public SimpleSimView()
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor/Resources/Layouts/SimpleSimView.xml");
			
			topWindow = reader.getTopWindow();
		}
		
		public override cuiWindow TopWindow {
			get { return topWindow; }
		}
		
		public override cuiWindow ContentArea {
			get { return contentArea; }
		}
		
		private cuiWindow topWindow;
		
		protected cuiWindow contentArea;
		
		protected cuiColorWindow pageBackgroundWindow;

		protected override cuiColorWindow BackgroundColor {
			get { return pageBackgroundWindow; }
		}
		
		public string SimName
		{
			get
			{
				// Returns string.Empty while no Sim is assigned.
				if(sim != null)
					return sim.Name;
				return string.Empty;
			}
		}
		
		private Sim sim;

		public Sim Sim
		{
			get { return sim; }
			set { sim = value; }
		}
		
		protected string uid;
		
		public string UID
		{
			get { return uid; }
			set { uid = value; }
		}

		/// <summary>
		/// Logs each page change; for a page whose container is a Guide.Section, the section's
		/// Subsection flag is read.
		/// </summary>
		protected override void handlePageChange (iPage currentPage)
        {
            UnityEngine.Debug.Log ("handlePageChange");
            if (currentPage != null)
            {
                // If the container is not a Guide.Section, sec is null and Subsection
                // is not read.
                var sec = currentPage.Container as Guide.Section;
                if (sec != null && sec.Subsection) {
                }
            }
        }
		
		public virtual void Dispose() {
			this.TopWindow.destroy();
		}
	}
}
