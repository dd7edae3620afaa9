using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using Castle;

namespace CyleTia.Sim
{
    /// <summary>
    /// Uses Stream Data structure to Read from a file.
    /// </summary>
    public class GameObjectReader_Stream
    {
        #region Public Methods

        /// <summary>
        /// Read Stream into GameObjectState
        /// </summary>
        /// <param name="path">(.txt) Filepath to read from</param>
        /// <returns></returns>
        public static GameObjectState read(string path)
        {
            //Ensure the file has the right extension
            if (!path.EndsWith(GameObjectState_Stream.DEFAULT_EXTENTION))
            {
                // Both read paths enforce the same extension rule as the writer.
                throw new Exception(string.Format("GameObjectReader_Stream Exception: Cannot read to file path with extension other than [{0}]. \n Current File Path {1}",
                                                   GameObjectState_Stream.DEFAULT_EXTENTION, path));
            }
            //Ensure file exists
            else if (!File.Exists(path))
            {
                throw new Exception(string.Format("GameObjectReader_Stream Exception: File Does not Exist at File Path {1}",
                                                   GameObjectState_Stream.DEFAULT_EXTENTION, path));
            }

            //Return GO State structured from file
            return GameObjectReader_Stream.readStream(new StreamReader(path)).ToGameObjectState();
        }

		/// <summary>
        /// Read Stream into GameObjectState
        /// </summary>
        /// <param name="path">(.txt) Filepath to read from</param>
        /// <returns></returns>
        public static GameObjectState readFromResources(string path)
        {
            //Ensure the file has the right extension
            if (!path.EndsWith(GameObjectState_Stream.DEFAULT_EXTENTION))
            {
                throw new Exception(string.Format("GameObjectReader_Stream Exception: Cannot read to file path with extension other than [{0}]. \n Current File Path {1}",
                                                   GameObjectState_Stream.DEFAULT_EXTENTION, path));
            }

            string extension = Path.GetExtension(path);
            if (extension != string.Empty)
            {
                // The extension is removed because Unity Resources paths omit it. For example,
                // "a/b.txt" becomes "a/b".
                path = path.Remove(path.Length - extension.Length);
            }

            //Ensure file exists
            UnityEngine.TextAsset asset = caResourcePool.withdraw(path) as UnityEngine.TextAsset;
            if (asset == null)
            {
                // Format index {1} selects the path; argument {0} goes unused.
                throw new Exception(string.Format("GameObjectReader_Stream Exception: File Does not Exist at File Path {1}",
                                                   GameObjectState_Stream.DEFAULT_EXTENTION, path));
            }

            //Return GO State structured from file
            return GameObjectReader_Stream.readStream(new StringReader(asset.text)).ToGameObjectState();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads a Stream using any TextReader
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static GameObjectState_Stream readStream(TextReader reader)
        {
            GameObjectState_Stream newStream = new GameObjectState_Stream();
            // Disposes the reader, including the one that read() creates, once parsing ends.
            using (reader)
            {
                bool inMaterialList = false;
                bool inGameObjectList = false;

                //Ensure the File that was read has a header
                if (!reader.ReadLine().Contains(GameObjectState_Stream.FORMATTAG))
                {
                    throw new Exception(string.Format("GameObjectReader_Stream.readStream Exception: File does not contain tag: {0}",
                                                       GameObjectState_Stream.FORMATTAG));
                }

                while (reader.Peek() != -1)
                {
                    string data = string.Empty;

                    //Read a Line and Parse the values
                    data = reader.ReadLine();

                    //Assign to data
                    if (data == GameObjectState_Stream.MATERIALPATH_LIST_HEADER)
                    {
                        inMaterialList = true;
                        inGameObjectList = false;
                    }
                    else if (data == GameObjectState_Stream.GAMEOBJECT_LIST_HEADER)
                    {
                        inMaterialList = false;
                        inGameObjectList = true;
                    }
                    else if (inMaterialList)
                    {
                        // Empty lines inside the material section are kept, so the indexes stay
                        // aligned with the IDs written.
                        newStream.MaterialPath_List.Add(data);
                    }
                    else if (inGameObjectList)
                    {
                        GameObjectState_StreamItem newItem = new GameObjectState_StreamItem();

                        //Split Line
                        string[] temp = data.Split(new char[] { '\t' }, 9);

                        //Separate data
                        newItem.ParentID = Int32.Parse(temp[0]);
                        // Trimming the quotes also removes any quote characters at the very start
                        // or end of the name itself.
                        newItem.gameObjectName = temp[1].TrimStart('\'').TrimEnd('\'');
                        newItem.MaterialID = Int32.Parse(temp[2]);
                        newItem.RendererEnabled = GameObjectReader_Stream.ParseBool(temp[3]);
                        newItem.AnimationActive = GameObjectReader_Stream.ParseBool(temp[4]);
                        newItem.HasRenderer = GameObjectReader_Stream.ParseBool(temp[5]);
                        newItem.Clickable = GameObjectReader_Stream.ParseBool(temp[6]);
                        newItem.defaultMaterialID = Int32.Parse(temp[7]);
                        newItem.Message = temp[8].TrimStart('\'').TrimEnd('\'');

                        //Add to collection
                        newStream.GameObject_List.Add(newItem);
                    }
                }
            }
            return newStream;
        }

        /// <summary>
        /// Parse a string into a bool
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool ParseBool(string val)
        {
            // Only "1" counts as true; any other text reads as false.
            return (val == "1") ? true : false;
        }
        #endregion
    }
}
