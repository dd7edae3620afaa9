/*
 * Finds the active Project for the running app and saves projects to a directory. ResourceProject
 * lazily loads project.xml from Resources, calls init, and sends modules covered by the current
 * platform asset bundle to Assets/Project. CurrentProject returns the project that loadProject
 * last stored, and ResourceProject until then. loadProject reads a directory's project.xml if
 * there is one. Otherwise it builds a copy of ResourceProject and points its guide and case
 * modules at whichever of the four known XML files the directory holds. saveProject writes every
 * module marked SerializeOnSave, then the master project.xml.
 */
using System;
using System.IO;

using UnityEngine;
using Castle;
using Castle.Utilities;

namespace CyleTia
{
    public class ProjectController
    {
        public const string ResourceProjectPath = "Project/Resources/ProjectSettings/project.xml";

        private static Project resourceProject = null;
        public static Project ResourceProject
        {
            get
            {
                // Once loaded, the cached project is reused. If deserialization returns null,
                // nothing is cached and the next read tries again.
                if (resourceProject == null)
                {
                    resourceProject = cauSerializer.deserializeFromResources<Project>(ResourceProjectPath);
                    if (resourceProject != null)
                    {
                        resourceProject.init();
                        resourceProject.PathToXML = ResourceProjectPath;

                        //replace all the Directory paths with the platformassetpath
                        if (resourceProject.HasPlatformAssetBundle)
                        {
                            // Modules with a bundle entry get their directory replaced. Modules
                            // without one keep their deserialized path, and their name is logged
                            // in cyan.
                            for (int i = 0; i < resourceProject.Module.Count; i++)
                            {
                                if (resourceProject.CurrentPlatformAssetBundle.ModuleHasAssetBundle(resourceProject.Module[i].Name))
                                {
                                    resourceProject.Module[i].DirectoryPath = "Assets/Project";
                                }
                                else
                                {
                                    UnityEngine.Debug.Log(string.Format("<color=cyan>No asset bundle defined for {0}</color>",resourceProject.Module[i].Name));
                                }
                            }
                        }
                    }
                }
                return resourceProject;
            }
        }

        private static Project _CurrentProject;
        public static Project CurrentProject
        {
            get
            {
                if (_CurrentProject != null)
                    return _CurrentProject;
                return ResourceProject;

            }
        }

        public static Project loadProject(string directory)
        {
            // The file name is always project.xml, joined to the given directory.
            string projectFilename = Castle.Utilities.UnityPaths.Join(directory, "project.xml");

            UnityEngine.Debug.LogWarning("loadProject: " + projectFilename);

            Project project = null;
            if (File.Exists(projectFilename))
            {
                project = cauSerializer.deserializeFromFile<Project>(projectFilename);
                project.PathToXML = projectFilename;

                //replace all the Directory paths with the new ones
                for (int i = 0; i < project.Module.Count; i++)
                {
                    // A module keeps Assets/Project only when all three checks hold: it is not
                    // saved with the project, a platform bundle exists, and that bundle lists the
                    // module. Every other module is pointed at the loaded directory.
                    if (project.Module[i].SerializeOnSave == false && project.HasPlatformAssetBundle && project.CurrentPlatformAssetBundle.ModuleHasAssetBundle(project.Module[i].Name))
                    {
                        //Come back to Assets/ Project, we will not override the models we put in the platform asset bundle
                        project.Module[i].DirectoryPath = "Assets/Project";
                    }
                    else
                    {
                        project.Module[i].DirectoryPath = directory;
                    }
                }
            }
            else
            {
                //Create a new default project based on what is in the directory.
                //In other words, make a new project.xml based on what we find.

                project = new Project(ResourceProject);
                project.version = "Unknown";

                // Only the directory's top level is searched. Names are compared exactly, so XML
                // files other than these four are ignored.
                string[] files = Directory.GetFiles(directory, "*.xml");
                for (int i = 0; i < files.Length; i++)
                {
                    string filename = Path.GetFileName(files[i]);
                    if (filename == "guide.xml")
                    {
                        // The first guide module found, checked in the order GuideModule, v2, v3,
                        // is reused and its type rewritten. For example, a directory holding
                        // guide_v2.xml and case.xml gives a guide module with PathToModelXML
                        // guide_v2.xml and type GuideModule_v2, plus a case module with case.xml
                        // and type CaseModule.
                        Module m = project.getModuleByType(Module.ModuleType.GuideModule);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.GuideModule_v2);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.GuideModule_v3);
                        m.DirectoryPath = directory;
                        m.PathToModelXML = filename; //The cases will have this set to "guide_cases.xml" and "guide_lecture.xml"
                        m.Type = Module.ModuleType.GuideModule;
                    }
                    else if (filename == "guide_v2.xml")
                    {
                        UnityEngine.Debug.Log("found guide_v2");
                        Module m = project.getModuleByType(Module.ModuleType.GuideModule);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.GuideModule_v2);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.GuideModule_v3);

                        m.DirectoryPath = directory;
                        m.PathToModelXML = filename; //The cases will have this set to "guide_cases.xml" and "guide_lecture.xml"
                        m.Type = Module.ModuleType.GuideModule_v2;
                    }
                    else if (filename == "case.xml")
                    {
                        UnityEngine.Debug.Log("found case");
                        // Case files follow the same search order as guide files: CaseModule, then
                        // v2, then v3.
                        Module m = project.getModuleByType(Module.ModuleType.CaseModule);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.CaseModule_v2);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.CaseModule_v3);

                        m.DirectoryPath = directory;
                        m.PathToModelXML = filename; //The cases will have this set to "guide_cases.xml" and "guide_lecture.xml"
                        m.Type = Module.ModuleType.CaseModule;
                    }
                    else if (filename == "case_v2.xml")
                    {
                        UnityEngine.Debug.Log("found case_v2");
                        Module m = project.getModuleByType(Module.ModuleType.CaseModule);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.CaseModule_v2);
                        if (m == null) m = project.getModuleByType(Module.ModuleType.CaseModule_v3);

                        m.DirectoryPath = directory;
                        m.PathToModelXML = filename; //The cases will have this set to "guide_cases.xml" and "guide_lecture.xml"
                        m.Type = Module.ModuleType.CaseModule_v2;
                    }
                }
            }
            // Both branches store their result, so CurrentProject returns this project from now
            // on.
            _CurrentProject = project;
            return project;
        }


        /// <summary>
        /// saveProject does not change CurrentProject, and a null project writes nothing.
        /// </summary>
        public static void saveProject(Project project, string directory)
        {
            if (project != null)
            {
                //Make all the xml files as needed (and their related directories as well)
                for (int i = 0; i < project.Module.Count; i++)
                {
                    Module m = project.Module[i];
                    if (m.SerializeOnSave)
                    {
                        UnityEngine.Debug.LogWarning("saveProject: " + m.Name);
                        // The directory is set before serializeModel, so each module's XML is
                        // written into the target directory and the module then points there.
                        m.DirectoryPath = directory;
                        m.serializeModel();
                    }
                }

                //Save the master project.xml file
                cauSerializer.serializeToFile<Project>(project,Castle.Utilities.UnityPaths.Join(directory,"project.xml"),null,true,false);
            }
        }
    }
}
