namespace CyleTia
{
    using System.Xml.Serialization;

    using Castle.Generics;
    using System.Collections.Generic;
    using UnityEngine;
    using Castle.Serialization;

    /// <summary>
    /// An abstract module data for modules that support question and answering.
    /// </summary>
    [XmlType("CyleTia.QuestionAnswerModuleData")]
    public abstract class QuestionAnswerModuleData : ModuleData
    {
        /// <summary>
        /// Instantiates a new instance of the question answer module model.
        /// </summary>
        public QuestionAnswerModuleData()
        {
            // Each revision added becomes the current text, so CurrentText tracks the latest
            // revision.
            this.revisions.Added += this.OnAddItem;
        }

        /// <summary>
        /// Instantiates a new instance of teh question answer module model with the specified name.
        /// </summary>
        /// <param name="name"></param>
        public QuestionAnswerModuleData(string name)
            : base(name)
        {
            // Same subscription as the parameterless constructor; both constructors must keep it.
            this.revisions.Added += this.OnAddItem;
        }

        /// <summary>
        /// An observable list of revisions, where each item is a string list of all of the text for saved responses. 
        /// </summary>
        [XmlArray("Revisions"), XmlArrayItem("Revision"), Castle.Serialization.Attribute("EditorHide")]
        public ObservedList<List<string>> Revisions { get { return this.revisions; } set { this.revisions = value; } }


        /// Backing field for <see cref="Revisions"/>
        private ObservedList<List<string>> revisions = new ObservedList<List<string>>();

        /// <summary>
        /// Gets/sets the current response.
        /// </summary>
        [XmlIgnore]
        public List<string> CurrentText { get { return this.currentText; } set { Debug.LogWarning("Warning: CurrentText is [XmlIgnore] and changes will not be saved or serialized. To preserve data, use the Revisions list."); this.currentText = value; } }

        /// Backing field for <see cref="CurrentText"/>
        private List<string> currentText = new List<string>();

        /// <summary>
        /// Event handler for when a new item is added.
        /// </summary>
        /// <param name="item"></param>
        private void OnAddItem(List<string> item)
        {
            // Holds the same list instance as the revision, so edits to CurrentText change the
            // stored revision too.
            this.currentText = item;
        }
    }
}
