/*
 * Writes a GameObjectState tree to a text file that GameObjectReader_Stream can parse back. It
 * checks the extension, creates the target folder if needed, flattens the tree with
 * GameObjectState_Stream.GenerateStream, then writes a format line, the material path list and one
 * tab-separated line per object, each list under its header line.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using Castle;

namespace CyleTia.Sim
{
    public class GameObjectWriter_Stream
    {
        #region Public Methods

        /// <summary>
        /// Generate a Stream of data from a Top GameObjectState and write to a path
        /// </summary>
        /// <param name="path">(.txt) Filepath to write to</param>
        /// <param name="topGameObject">Top Entry of GameObjectState</param>
        public static void write(string path, GameObjectState topGameObject)
        {
            // The reader applies the same extension rule, so only files it will accept are
            // written.
            if (!path.EndsWith(GameObjectState_Stream.DEFAULT_EXTENTION))
            {
                throw new Exception(string.Format("GameObjectWriter_Stream Exception: " +
                                                    "Cannot write to file path with extension other than [{0}]. \n Current File Path {1}",
                                                    GameObjectState_Stream.DEFAULT_EXTENTION, path));
            }

            //Create Directory if it doesnt exist
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                UnityEngine.Debug.Log("Creating Directory: " + Path.GetDirectoryName(path));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            //Flatten to static Structure
            GameObjectState_Stream stream = GameObjectState_Stream.GenerateStream(topGameObject);

            //Write to file
            using (StreamWriter sw = new StreamWriter(path))
            {
                // The reader only checks that this first line contains FORMATTAG; the version
                // after the space is not checked.
                sw.WriteLine(GameObjectState_Stream.FORMATTAG + " " + GameObjectState_Stream.VERSION);
                sw.WriteLine(GameObjectState_Stream.MATERIALPATH_LIST_HEADER);
                for (int i = 0; i < stream.MaterialPath_List.Count; i++)
                {
                    sw.WriteLine(stream.MaterialPath_List[i]);
                }
                sw.WriteLine(GameObjectState_Stream.GAMEOBJECT_LIST_HEADER);
                for (int i = 0; i < stream.GameObject_List.Count; i++)
                {
                    GameObjectState_StreamItem item = stream.GameObject_List[i];
                    // Gives nine tab-separated fields that the reader splits back in the same
                    // order; each ParentID indexes an earlier line, since GenerateStream adds a
                    // parent before its children.
                    string temp = item.ToString();
                    sw.WriteLine(temp);
                }
            }
        }

        #endregion
    }
}
