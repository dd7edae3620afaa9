/*
 * Base for named objects that are given a new GUID string as their id at construction and may
 * belong to a window manager. Setting Name raises OnNameEvent. Assigning a different window
 * manager first calls the overridable handle_OnWindowManagerChange and then raises
 * OnWindowManagerChange, and distribute_OnWindowManagerChange repeats that pair for the current
 * manager without changing it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Units;

namespace Castle
{
    public class cuiManagedObject : cuiObject, iGloballyUniqueID
    {

        private string uid = string.Empty;
        private string name = string.Empty;

        #region Constructor
        protected cuiManagedObject() 
        {
            // With no name, the default is the text of getUnityType(), by default the runtime
            // type's full name, for example Castle.cuiModalWindow.
            this.name = this.getUnityType().ToString();
            this.generateGUID();
        }

        protected cuiManagedObject(string name)
        {
            // Only the exact empty string triggers the default; a null name is stored as null.
            if (name == string.Empty)
            {
                this.name = this.getUnityType().ToString();
            }
            else
            {
                this.name = name;
            }
            this.generateGUID();
        }

        protected cuiManagedObject(string name, cuiWindowManager _windowManager)
        {
            if (name == string.Empty)
            {
                this.name = this.getUnityType().ToString();
            }
            else
            {
                this.name = name;
            }
            // Goes through the property setter, so the change handler and event already run during
            // construction, before any derived constructor body; a null manager is ignored there.
            this.WindowManager = _windowManager;
            this.generateGUID();
        }
        #endregion //Constructor
        #region Properties

        public string UID
        {
            get { return this.uid; }
            set { this.uid = value; }
        }
        public void generateGUID()
        {
            // Uses the full text of a new GUID as the id.
            UID = System.Guid.NewGuid().ToString();
        }

        public virtual string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                // Raised after the new value is stored, even when it equals the old name.
                if (OnNameEvent!=null)
                {
                    OnNameEvent(this);
                }
            }
        }

        public event Defines.BasicObjectDelegate OnNameEvent;

        protected cuiWindowManager windowManager;
        
        [XmlIgnore]
        public virtual cuiWindowManager WindowManager
        {
            get { return (windowManager); }
            set
            {
                // Null or the same manager is ignored, so the manager cannot be cleared through
                // this setter and repeated assignments raise nothing.
                if (this.windowManager != value && value != null)
                {
                    this.windowManager = value;
                    handle_OnWindowManagerChange(this.windowManager);
                    if (this.OnWindowManagerChange != null) { this.OnWindowManagerChange(this); }
                }
            }
        }

        public event Defines.BasicObjectDelegate OnWindowManagerChange;
        protected virtual void handle_OnWindowManagerChange(cuiWindowManager windowManager) 
        {
        }

        protected void distribute_OnWindowManagerChange()
        {
            this.handle_OnWindowManagerChange(this.windowManager);
            if (this.OnWindowManagerChange != null) { this.OnWindowManagerChange(this); }
        }        
        #endregion //Properties
        #region Methods

        /// <summary>
        /// what type this object is.
        /// </summary>
        public virtual Type getUnityType()
        {
            return (this.GetType());
        }
        #endregion
    }
}
