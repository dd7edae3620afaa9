using System;
using System.Xml.Serialization;

namespace CyleTia.Sim
{
    public class GameObjectState_StreamItem
    {
	#region Public Members
	/// <summary>
        /// Parent ID
        /// </summary>
        public int ParentID;

        /// <summary>
        /// GameObject Name
        /// </summary>
        public string gameObjectName;

        /// <summary>
        /// ID of MaterialName
        /// </summary>
        public int MaterialID;

        /// <summary>
        /// Renderer State
        /// </summary>
        public bool RendererEnabled;

        /// <summary>
        /// Animation State
        /// </summary>
        public bool AnimationActive;

        /// <summary>
        /// Does go have a Renderer
        /// </summary>
        public bool HasRenderer;

        /// <summary>
        /// Is this GameObject Clickable
        /// </summary>
        public bool Clickable;

        /// <summary>
        /// ID of Default Material
        /// </summary>
        public int defaultMaterialID;

        /// <summary>
        /// Message to be relayed via SimTree.UnityMessage_to_CogentMessage
        /// </summary>
        public string Message;

	#endregion

	#region Public Methods

        /// <summary>
        /// Output Object as string (useful for debugs)
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
	        GameObjectState_StreamItem this_item = this;
            return string.Format
            (
                "{0}\t'{1}'\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t'{8}'", // format string
                this_item.ParentID, // corresponds to {0}
                this_item.gameObjectName, // corresponds to {1}
                this_item.MaterialID, // corresponds to {2}
                Convert.ToInt32(this_item.RendererEnabled), // corresponds to {3}
                Convert.ToInt32(this_item.AnimationActive), // corresponds to {4}
                Convert.ToInt32(this_item.HasRenderer), // corresponds to {5}
                Convert.ToInt32(this_item.Clickable), // corresponds to {6}
                this_item.defaultMaterialID, // corresponds to {7}
                this_item.Message // corresponds to {8}
            );
        }
        #endregion
    }
}
