using System;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using System.Xml.Serialization;
using UnityEngine;
using System.Xml.Schema;
using System.Linq;
using System.Collections.Generic;

namespace CyleTia.Sim
{
    /// <summary>
    /// Static copy of GameObject structure for serialization (or simple copy operation)
    /// </summary>
    /// 
    [XmlType("CyleTia.Sim.GameObjectState")]
    public class GameObjectState : iSerializable, IDisposable
    {
        #region Members

        /// <summary>
        /// Collection of child GameObjects
        /// </summary>
        public List<GameObjectState> GameObjectList = new List<GameObjectState>();

        /// <summary>
        /// Keep Track of GameObject Name
        /// </summary>
        public string gameObjectName;        

        /// <summary>
        /// Name of Material
        /// </summary>
        public string MaterialName;

        /// <summary>
        /// Keep track of state
        /// </summary>
        public bool RendererEnabled;

        /// <summary>
        /// Keep track of state
        /// </summary>
        public bool AnimationActive;

        /// <summary>
        /// Keep track of if the gameObject originally had a renderer so we can have empty GO for Highlights
        /// </summary>
        public bool HasRenderer;

        /// <summary>
        /// Keep track of whether this GameObject can be clicked
        /// </summary>
        public bool Clickable;

        /// <summary>
        /// Message to be sent via SimTree.UnityMessage_to_CogentMessage.
        /// </summary>
        public string Message;

        /// <summary>
        /// Keep track of if the material has be initiated
        /// </summary>
        private Material _defaultMaterial;

        /// <summary>
        /// Keep track of if the material has be initiated
        /// </summary>
        private bool _defaultMaterialInit = false;

        /// <summary>
        /// Ignore Tag for GameObjectState serialization. (Will not read/write GO with this tag)
        /// </summary>
        public static string IgnoreTag = "SimGameObjectState_Ignore";
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public GameObjectState()
        {
        }

        /// <summary>
        /// Constructor to create GameObjectState with GameObject (Uses defaults for Actor/Material)
        /// </summary>
        /// <param name="gameObject"></param>
        public GameObjectState(GameObject go)
        {
            //Copy Data
            gameObjectName = go.name;
			// Root defaults: visible, animated, the "DEFAULT" material, not clickable. Children
			// built with the parent constructor inherit these values instead.
			RendererEnabled = true;
            AnimationActive = true;  
            MaterialName = "DEFAULT"; 
            Clickable = false;
            // Recorded separately from RendererEnabled so a state without a renderer can still be
            // kept as an empty node for highlights.
            HasRenderer = go.GetComponent<Renderer>() == null ? false : true;
            Message = string.Empty;
            
            //Recursively get children (ignore GO with IgnoreTAg)
            for(int i = 0; i < go.transform.childCount; i++)
            {
                // Children tagged IgnoreTag or inactive in their own right are skipped together
                // with their whole subtree, so they never reach the stream file.
                if(go.transform.GetChild(i).gameObject.tag != IgnoreTag && go.transform.GetChild(i).gameObject.activeSelf)
                {
                    GameObjectList.Add(new GameObjectState(go.transform.GetChild(i).gameObject));
                }
            }
        }

        /// <summary>
        /// Constructor to create GameObjectState with GameObject and a GameObjectState template for Parents
        /// </summary>
        /// <param name="gameObject"></param>
        public GameObjectState(GameObject go, GameObjectState parent)
        {
            //Copy Data
            gameObjectName = go.name;
			// Renderer, animation and material are copied from the parent state, so a subtree
			// starts out matching its parent. Clickable and Message always start cleared.
			RendererEnabled = parent.RendererEnabled;
            AnimationActive = parent.AnimationActive;
            MaterialName = parent.MaterialName; 
            Clickable = false;
            HasRenderer = go.GetComponent<Renderer>() == null ? false : true;
            Message = string.Empty;

            //Recursively get children (ignore GO with IgnoreTAg)
            for(int i = 0; i < go.transform.childCount; i++)
            {
                if (go.transform.GetChild(i).gameObject.tag != IgnoreTag && go.transform.GetChild(i).gameObject.activeSelf)
                {
                    // Passes this instance as the template, so each level inherits from the state
                    // just built above it.
                    GameObjectList.Add(new GameObjectState(go.transform.GetChild(i).gameObject, this));
                }
            }
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Get communs material
        /// </summary>
        [XmlIgnore]
        public Material defaultMaterial
        {
            get
            {
                // The flag makes the pool lookup run at most once. If the withdraw returns null,
                // later reads return null without asking the pool again.
                if (_defaultMaterial == null && !_defaultMaterialInit)
                {
                    _defaultMaterial = caResourcePool.withdraw<Material>(defaultMaterialPath, false, true);
                    _defaultMaterialInit = true;
                }
                return _defaultMaterial;
            }
        }

        /// <summary>
        /// Release Materials in account (should be done right before Destroying)
        /// </summary>
        public void Dispose()
        {
            // Hands the material back to the pool and clears the flag, so the next read of
            // defaultMaterial withdraws it again.
            if (_defaultMaterial != null)
            {
                caResourcePool.deposit<Material>(ref _defaultMaterial);
                _defaultMaterial = null;
                _defaultMaterialInit = false;
            }
        }

        /// <summary>
        /// Keep track of the default material in case its different from "DEFAULT" material
        /// </summary>
        public string defaultMaterialPath;

        /// <summary>
        /// Reference to materials (not serialized)
        /// </summary>
        [XmlIgnore]
        public Material Material;
        #endregion

        #region Public Methods

        /// <summary>
        /// Recursivly Set Renderer
        /// </summary>
        /// <param name="_state"></param>
        /// <param name="enabled"></param>
        public void recursiveSetRenderer(GameObjectState _state, bool enabled)
        {
            // Changes _state and every descendant, not this instance. The call acts only on the
            // tree it is given.
            _state.RendererEnabled = enabled;
            for (int i = 0; i < _state.GameObjectList.Count; i++)
            {
                recursiveSetRenderer(_state.GameObjectList[i], enabled);
            }
        }

        /// <summary>
        /// Recursivly Set Animation
        /// </summary>
        /// <param name="_state"></param>
        /// <param name="enabled"></param>
        public void recursiveSetAnimation(GameObjectState _state, bool enabled)
        {
            _state.AnimationActive = enabled;
            for (int i = 0; i < _state.GameObjectList.Count; i++)
            {
                recursiveSetAnimation(_state.GameObjectList[i], enabled);
            }
        }
       
        /// <summary>
        /// Recursivily Set Material
        /// </summary>
        /// <param name="_state"></param>
        /// <param name="_material"></param>
        public void recursiveSetMaterial(GameObjectState _state, string _material)
        {
            _state.MaterialName = _material;
            for (int i = 0; i < _state.GameObjectList.Count; i++)
            {
                recursiveSetMaterial(_state.GameObjectList[i], _material);
            }
        }

        #endregion
    }
}
