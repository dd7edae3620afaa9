using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace Castle.Utilities
{
    /// <summary>
    /// Container class holding path formatting operations needed for unity and the main Castle assets.
    /// </summary>
    public class UnityPaths
    {
        /// <summary>
        /// Name of the folder that Unity loads bundled resources from; paths are made relative to
        /// it.
        /// </summary>
        const string resString = "Resources";

        #region search
        /// <summary>
        /// Search the project directory including the Unity Editor script assets for the file name search pattern you provide.
        /// </summary>
        /// <returns>List of absolute paths of the given file name search pattern.</returns>
        /// <param name="pattern">The file name search pattern you are searching for.</param>
        public static List<string> searchUnityProject(string pattern)
        {
            return search(Application.dataPath, pattern);
        }

        /// <summary>
        /// Searches the givin directory
        /// </summary>
        /// <returns>List of paths found.</returns>
        /// <param name="dir">The directory you are searching within.</param>
        /// <param name="pattern">The file name search pattern you are searching for.</param>
        /// <param name="list">The list instance for list appending.</param>
        public static List<string> search(string dir, string pattern, List<string> list = null)
        {
            if (list == null)
                list = new List<string>();

            // Walks the tree recursively. Each subfolder starts its own list, which is added to
            // the caller's. A folder that cannot be read throws.
            list.AddRange(Directory.GetFiles(dir, pattern));
            string[] dirs = Directory.GetDirectories(dir);
            for (int i = 0; i < dirs.Length; ++i)
            {
                list.AddRange(search(dirs[i], pattern));
            }

            return list;
        }

        /// <summary>
        /// Joins the directory paths together.
        /// </summary>
        /// <returns>Joined paths.</returns>
        /// <param name="paths">Paths.</param>
        public static string Join(params string[] paths)
        {
            // Always joins with '/' and does not trim slashes, so "a/" and "b" give "a//b".
            return String.Join("/", paths);
        }

        /// <summary>
        /// Start with the absolute path of the file and step back to return the proper resource path.
        /// </summary>
        /// <returns>The resource path from full path.</returns>
        /// <param name="fullPath">Full path.</param>
        public static string getResourcePathFrom(string fullPath)
        {
            // The containment test is on the whole string, so a name like "MyResources" also
            // matches.
            if (fullPath.Contains(resString))
            {
                string tmp = Path.GetFileNameWithoutExtension(fullPath);
                fullPath = Path.GetDirectoryName(fullPath);

                string next = fullPath;
                // Climbs one folder at a time and prepends each name until it reaches a folder
                // named exactly Resources. Example: "Assets/Resources/ui/icon.png" gives
                // "ui/icon". GetDirectoryName of a root gives null, and the climb stops there.
                while (fullPath != string.Empty)
                {
                    fullPath = Path.GetDirectoryName(fullPath);
                    if (fullPath == null)
                    {
                        break;
                    }
                    string sub = next.Substring(fullPath.Length);
                    if (sub[0] == '/' || sub[0] == '\\')
                    {
                        sub = sub.Substring(1);
                    }

                    // The same name is compared twice.
                    if (sub == resString || sub == resString)
                    {
                        return tmp;
                    }
                    else
                    {
                        tmp = sub + "/" + tmp;
                        next = fullPath;
                    }
                }
                // If no folder named exactly Resources is found, the whole folder chain before the
                // file name is returned.
                return tmp;
            }
            else if (fullPath != string.Empty)
            {
                // Without Resources, only the extension is dropped, e.g. "data/level.xml" gives
                // "data/level".
                if (Path.GetDirectoryName(fullPath) == string.Empty)
                {
                    return Path.GetFileNameWithoutExtension(fullPath);
                }
                else
                {
                    return Path.GetDirectoryName(fullPath) + "/" + Path.GetFileNameWithoutExtension(fullPath);
                }
            }
            return fullPath;
        }

        /// <summary>
        /// Check if the given path is valid resource path (Resources folder in project)
        /// </summary>
        public static bool isResourcePath(string resourcePath)
        {
            // A path counts as a resource only if it can be loaded. The withdrawn object is not
            // given back to the pool.
            return caResourcePool.withdraw(getResourcePathFrom(resourcePath),null) != null;
        }

        public static string makeFullPathFromResource(string resourcePath)
        {
            return resourcePath;
        }
        #endregion




        #region Open
        public static void OpenInMac(string path)
        {
            bool openInsidesOfFolder = false;

            // try mac
            string macPath = path.Replace("\\", "/").Replace("\"", ""); // mac finder doesn't like backward slashes
            
            if (Directory.Exists(macPath)) // if path is a directory, set a flag for use later
            {
                openInsidesOfFolder = true;
            }
            
            if (!macPath.StartsWith("\""))
            {
                macPath = "\"" + macPath;
            }
            
            if (!macPath.EndsWith("\""))
            {
                macPath = macPath + "\"";
            }
            
            // For a folder, open shows its contents; for a file, -R shows it selected in its
            // folder.
            string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;
            
            try
            {
                System.Diagnostics.Process.Start("open", arguments);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // tried to open mac finder in windows
                // just silently skip error
                // do not throw
                e.HelpLink = "";
            }
        }
        
        public static void OpenInWin(string path)
        {
            bool openInsidesOfFolder = false;
            
            // try windows shell
            string winPath = path.Replace("/", "\\"); // windows explorer doesn't like forward slashes
            
            if (Directory.Exists(winPath)) // if path is a directory, set a flag for use later
            {
                openInsidesOfFolder = true;
            }
            
            try
            {
                // /root opens a folder as the view's root; /select opens the parent with the file
                // selected.
                System.Diagnostics.Process.Start("explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + winPath);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // tried to open win explorer in mac
                // just silently skip error
                // do not throw
                e.HelpLink = "";
            }
        }
        
        public static void Open(string path)
        {
        }
        #endregion
    }
}
