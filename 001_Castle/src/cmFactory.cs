/*
 * Finds and reads a server.conf file and turns its settings into a web connection object, or
 * copies settings back out of one. tryFindConfiguration builds four candidate paths from the
 * location helpers, takes the first file that exists and hands it to cmConfiguration.Read. make
 * then switches on the configuration's server type to build the matching connection. The location
 * helpers choose paths from Unity's SystemInfo.operatingSystem text and, on Windows, from the
 * major OS version. They return an empty string where no rule applies.
 */
using UnityEngine;
using System;
using System.IO;

namespace Castle
{
    public class cmFactory
    {
        public cmFactory()
        {
        }

        /// <summary>
        /// Checks the known locations for a server config file and, if one exists, 
        /// reads it through the cmConfiguration.cs interface.
        /// </summary>
        public static bool tryFindConfiguration(string applicationName, out cmConfiguration config)
        {
            config = null;

            // The order sets precedence: the application data folder, the persistent data folder,
            // the shared system folder, then the per-application system folder. The first path
            // that exists wins.
            string foundFile = searchPaths(new string[] 
                                                { 
                                                    getAppDataLocation(), 
                                                    getLocalAppDataLocation(), 
                                                    getSystemDataLocation(), 
                                                    getSystemAppDataLocation(applicationName)
                                                } );

            
            if (foundFile != string.Empty)
            {
                Debug.Log("cmFactory.tryFindConfiguration - found at " + foundFile);

                if (File.Exists(foundFile))
                {
                    // config stays null unless Read assigns it, and the return value reports only
                    // whether it did.
                    cmConfiguration.Read(foundFile, out config);
                }
            }
            else
            {
                Debug.Log("cmFactory.tryFindConfiguration - no server.conf found in: \n" +
                                    getAppDataLocation() + "\n" +
                                    getLocalAppDataLocation() + "\n" +
                                    getSystemDataLocation() + "\n" +
                                    getSystemAppDataLocation(applicationName));
            }
                                
            return (config != null);
        }

        /// <summary>
        /// Makes the web connection described by the configuration.
        /// </summary>
        /// <param name='applicationName'>
        /// application name.
        /// </param>
        /// <param name='config'>
        /// server configuration.
        /// </param>
        public static cmWebConnectionInterface make(string applicationName, string applicationKey, cmConfiguration config, string appVersion = null)
        {
            cmWebConnectionInterface web = null;
            // A null config throws NullReferenceException when Server is read.
            switch (config.Server)
            {
                case cmConfiguration.ServerType.RESEARCH:
                    // The research connection gets the server URL and a fixed third argument; the
                    // proxy is copied from the configuration after construction.
                    web = cmWebConnection_ResearchAPI.makeWebConnection(config.ServerURL, applicationName, "castle");
                    web.ProxyServer = config.ProxyURL;
                    break;

                case cmConfiguration.ServerType.SABLE:
                    web = cmWebConnection_SableAPI.makeWebConnection(config.AuthenticationURL, config.AssignmentURL, config.MetricURL, config.ForgotPasswordURL, applicationName);
                    web.ProxyServer = config.ProxyURL;
                    break;

                case cmConfiguration.ServerType.SABLEv1:
                    // The v1 and v2 connections take the whole configuration, so no proxy is
                    // assigned here. v2 also receives the application key and version, and the
                    // version may be null.
                    web = new cmWebConnection_SableAPI_v1(config, applicationName);
                    break;

                case cmConfiguration.ServerType.SABLEv2:
                    web = new cmWebConnection_SableAPI_v2(config, applicationName, applicationKey, appVersion);
                    break;

                // Any other server type yields null, so callers must check the result.
                default:
                    web = null;
                    break;
            }

            return web;
        }

        /// <summary>
        /// Builds a configuration from the specified web connection.
        /// </summary>
        /// <returns>
        /// The configuration.
        /// </returns>
        /// <param name='web'>
        /// Web connection.
        /// </param>
        public static cmConfiguration unmake(cmWebConnectionInterface web)
        {
            // Starts from the defaults of a new cmConfiguration. Only a cmWebConnection_SableAPI
            // instance has its server type, URLs and proxy copied in; any other connection,
            // including null, gets those defaults back unchanged.
            cmConfiguration config = new cmConfiguration();

            if (web is cmWebConnection_SableAPI )
            {
                cmWebConnection_SableAPI swc = ((cmWebConnection_SableAPI)web);
                config.Server = cmConfiguration.ServerType.SABLE;
                config.AuthenticationURL = swc.AuthURL;
                config.AssignmentURL = swc.AssignmentURL;
                config.MetricURL = swc.MetricURL;
                config.ProxyURL = swc.ProxyServer;
            }

            return config;
        }

        static private string searchPaths(string[] list)
        {
            // File.Exists returns false for an empty path, so a location helper that produced
            // nothing is skipped.
            foreach (string s in list)
            {
                if (File.Exists(s))
                {
                    return s;
                }
            }
            // Empty means none of the candidates exists; tryFindConfiguration compares against
            // this value.
            return string.Empty;
        }

        static public string getSystemAppDataLocation(string applicationName)
        {
            string result = string.Empty;
            // Matches substrings of Unity's operating system description, testing Mac first, then
            // Windows, then Linux. Linux and any unmatched system leave the result empty.
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                result = Path.Combine(Path.Combine("/Library/Application Support/LORRETOR", applicationName), "server.conf");
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                // A major version of 5 takes the first path and anything higher takes the second.
                // A major version below 5 leaves the result empty.
                if (System.Environment.OSVersion.Version.Major == 5)  // XP and 2003
                {
                    // %SystemDrive% is expanded from the environment, for example to C:, and the
                    // application name becomes a folder under the shared directory.
                    result = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\Documents and Settings\LORRETOR\" + applicationName + @"\server.conf";
                }
                else if (System.Environment.OSVersion.Version.Major > 5) // Vista and up
                {
                    result = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\Program Data\LORRETOR\" + applicationName + @"\server.conf";
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            {
            }

            return result;
        }

        static public string getSystemDataLocation()
        {
            string result = string.Empty;
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                result = Path.Combine("/Library/Application Support/LORRETOR", "server.conf");
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                if (System.Environment.OSVersion.Version.Major == 5)  // XP and 2003
                {
                    result = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\Documents and Settings\LORRETOR\server.conf";
                }
                else if (System.Environment.OSVersion.Version.Major > 5) // Vista and up
                {
                    // Both Windows branches build the same path, so the version check does not
                    // change the result in this helper.
                    result = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\Documents and Settings\LORRETOR\server.conf";
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            {
            }
            return result;
        }

        static public string getAppDataLocation()
        {
            // Application.dataPath is the data folder Unity reports for the running application.
            return Path.Combine(Application.dataPath, "server.conf");
        }


        /// <summary>
        /// Useful location for writing
        /// http://discussions.apple.com/message.jspa?messageID=7494151, $TMPDIR
        /// http://en.wikipedia.org/wiki/Application_Data_folder for Windows data location
        /// </summary>
        static public string getLocalAppDataLocation()
        {
            // Every recognised branch uses Application.persistentDataPath; Linux and unmatched
            // systems return an empty string.
            string result=string.Empty;
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                result = Path.Combine(Application.persistentDataPath, "server.conf");
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                if (System.Environment.OSVersion.Version.Major == 5)  // XP and 2003
                {
                    result = Path.Combine(Application.persistentDataPath, "server.conf");
                }
                else if (System.Environment.OSVersion.Version.Major > 5) // Vista and up
                {
                    result = Path.Combine(Application.persistentDataPath, "server.conf");
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            {
            }
            
            return result;
        }
        
    }
}
