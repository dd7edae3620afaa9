/*
 * Loads and caches one static Project for editor-side code and writes it back to the path it came
 * from. CurrentProject loads lazily. Outside play mode it searches the data path's Project folder
 * for project.xml, deserializes the first match, calls init and raises CurrentProjectUpdate. In
 * play mode it reads the same relative path from Resources, and neither calls init nor raises the
 * event.
 */
using UnityEngine;

using System.Collections.Generic;
using Castle.Utilities;

using CyleTia;

namespace CyleTia
{
	public class EditorProjectController
	{
        #region Event for Project Variable Update
		public delegate void ProjectControllerDelegate(Project project);
		public static event ProjectControllerDelegate CurrentProjectUpdate;
        #endregion

        #region Project file path
        public static string getProjectXMLPath()
        {
            return "Project/Resources/ProjectSettings/project.xml";
        }
        #endregion

        #region Project serialization/deserialization

        private static Project currentProject = null;
		public static Project CurrentProject
		{
			get
			{
				// A null deserialization result leaves the cache empty, so the next read tries the
				// load again.
				if(currentProject == null)
				{
                    if (Application.isPlaying == false)
                    {
                        // Only files[0] is used, so the search has to find at least one
                        // project.xml.
                        List<string> files = CyleTia.Configuration.Resources.search(Application.dataPath + "/Project/","project.xml");
                        currentProject = cauSerializer.deserializeFromFile<Project>(files[0]);
                        if (currentProject!=null)
                        {
                            currentProject.PathToXML = files[0];
                            currentProject.init();
                        }
						if(CurrentProjectUpdate != null)
						{
							CurrentProjectUpdate(currentProject);
						}
                    }
                    else
                    {
                        currentProject = cauSerializer.deserializeFromResources<Project>("Project/Resources/ProjectSettings/project.xml");
                        if (currentProject!=null)
                        {
                            currentProject.PathToXML = getProjectXMLPath();
                        }
                    }
				}
				return currentProject;
			}
		}

		/// <summary>
		/// Reading CurrentProject here can trigger the lazy load, so saving works even if nothing
		/// has read the project yet.
		/// </summary>
		public static void saveProject()
		{
			if(CurrentProject != null)
			{
                cauSerializer.serializeToFile <Project> (CurrentProject, CurrentProject.PathToXML, null, false, true);
			}
		}

        #endregion

    }
}
