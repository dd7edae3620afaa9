using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using Castle;

namespace CyleTia.Sim
{
    /// <summary>
    /// Stream of GameObject State. Initialized with GameObjectState
    /// </summary>
    public class GameObjectState_Stream
    {
        #region Public Members

        /// <summary>
        /// Key for Formatting stream file
        /// </summary>
        public static string FORMATTAG = "GoStateStream";

        /// <summary>
        /// Version Number (assume will be incremented with new formats)
        /// </summary>
        public static string VERSION = "1";

        /// <summary>
        /// Collection of All Material Names
        /// </summary>
        public List<string> MaterialPath_List = new List<string>();

        /// <summary>
        /// Collection of All Game Objects
        /// </summary>
        public List<GameObjectState_StreamItem> GameObject_List = new List<GameObjectState_StreamItem>();
        
        /// <summary>
        /// Default extension to use (To Prevent Multiple Load Methods)
        /// </summary>
        public static string DEFAULT_EXTENTION = ".txt";

        /// <summary>
        /// Header for MaterialPath_List
        /// </summary>
        public static string MATERIALPATH_LIST_HEADER = "```MATERIALPATH_LIST```";

        /// <summary>
        /// Header for GameObject_List
        /// </summary>
        public static string GAMEOBJECT_LIST_HEADER = "```GAMEOBJECT_LIST```";

        #endregion

        #region Constructor

        /// <summary>
        /// Dont use.
        /// </summary>
        public GameObjectState_Stream()
        {
        }

        #endregion

        #region Flatten Method

        /// <summary>
        /// Check if the MaterialPath_List contains materialName, otherwise add to list.
        /// </summary>
        /// <param name="materialName"></param>
        /// <returns>Index of found or added materialName</returns>
        public int findOrAddMaterialPath(string materialPath)
        {
            // Duplicate paths share one index, so the material list holds each path once. Contains
            // followed by IndexOf scans the list twice.
            if (MaterialPath_List.Contains(materialPath))
            {
                return MaterialPath_List.IndexOf(materialPath);
            }
            MaterialPath_List.Add(materialPath);
            // A newly added path gets the last index. For example, with three paths already
            // stored, it gets index 3.
            return MaterialPath_List.Count - 1;
        }

        /// <summary>
        /// Static Method to Flatten a GameObjectState. 
        /// </summary>
        /// <param name="topGameObject">Entry GameObjectState to be Parsed into a Stream</param>
        /// <returns></returns>
        public static GameObjectState_Stream GenerateStream(GameObjectState topGameObject)
        {
            //Create Stream
            GameObjectState_Stream newStream = new GameObjectState_Stream();
            Debug.Log("GenerateStream(" + topGameObject.gameObjectName + ")");
            //Add Game Objects Recursivly 
            AddToStream(newStream, topGameObject, null);

            return newStream;
        }

        /// <summary>
        /// Method that recursivly adds GameObjectState to stream given outside parent
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="gameObject"></param>
        /// <param name="parent"></param>
        protected static void AddToStream(GameObjectState_Stream stream, GameObjectState gameObject, GameObjectState_StreamItem parent)
        {
            //Create new StreamItem
            GameObjectState_StreamItem newItem = new GameObjectState_StreamItem();

            //Set Parent
            if (parent != null)
            {
                // The parent is always added before its children, so its index is already known.
                // The root gets -1.
                newItem.ParentID = stream.GameObject_List.IndexOf(parent);
            }
            else
            {
                newItem.ParentID = -1;
            }

            //Copy Everything Else
            newItem.gameObjectName = gameObject.gameObjectName;
            // A null MaterialName or defaultMaterialPath is also stored as an entry in the list.
            newItem.MaterialID = stream.findOrAddMaterialPath(gameObject.MaterialName);
            newItem.RendererEnabled = gameObject.RendererEnabled;
            newItem.AnimationActive = gameObject.AnimationActive;
            newItem.HasRenderer = gameObject.HasRenderer;
            newItem.Clickable = gameObject.Clickable;
            newItem.defaultMaterialID = stream.findOrAddMaterialPath(gameObject.defaultMaterialPath);
            newItem.Message = gameObject.Message;

            //Add new Stream item to Stream
            stream.GameObject_List.Add(newItem);

            //Iterate through Children
            for (int i = 0; i < gameObject.GameObjectList.Count; i++)
            {
                AddToStream(stream, gameObject.GameObjectList[i], newItem);
            }
        }

        #endregion

        #region Unflatten Method

        /// <summary>
        /// Using Current Pool of Data structure, Create a New GameObjectState from Stream
        /// </summary>
        /// <returns></returns>
        public GameObjectState ToGameObjectState()
        {
            //If Stream is empty, stop
            if (GameObject_List.Count == 0)
            {
                return null;
            }

            // The index in GO_LIST matches the index in GameObject_List, which is what ParentID
            // refers to.
            List<GameObjectState> GO_LIST = new List<GameObjectState>();

            for (int i = 0; i < GameObject_List.Count; i++)
            {
                GameObjectState newState = new GameObjectState();
                GameObjectState_StreamItem currentItem = GameObject_List[i];

                //Copy Top Level Information
                newState.gameObjectName = currentItem.gameObjectName;
                // The IDs must be valid indexes into MaterialPath_List, otherwise an out-of-range
                // exception is thrown.
                newState.MaterialName = MaterialPath_List[currentItem.MaterialID];
                newState.RendererEnabled = currentItem.RendererEnabled;
                newState.AnimationActive = currentItem.AnimationActive;
                newState.HasRenderer = currentItem.HasRenderer;
                newState.Clickable = currentItem.Clickable;
                newState.Message = currentItem.Message;
                newState.defaultMaterialPath = MaterialPath_List[currentItem.defaultMaterialID];

                GO_LIST.Add(newState);
                //Parent child relationship
                if (currentItem.ParentID >= 0)
                {
                    // This requires ParentID to be less than i, which holds for streams written in
                    // pre-order. If a parent appears later in the file, the lookup fails.
                    GO_LIST[currentItem.ParentID].GameObjectList.Add(newState);
                }
            }

            //Return Top Parent, parent will be shared via reference to returned state
            return GO_LIST[0];
    }
        #endregion
    }
}
