using System.Xml.Serialization;
using Castle.Serialization;

namespace Castle.Generics
{
    /// <summary>
    /// Action_Base. Any object that is applied to a GameObject must inherit from the base class.
    /// </summary>
    
    [XmlType("Castle.Generics.Action_Base")]
    public abstract class Action_Base :  iAction, iSerializable
    {
        /// <summary>
        /// Starts empty, but the constructor replaces it with the runtime type name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Name of the Action
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        protected ObjectPath _TargetPath = new ObjectPath();
        /// <summary>
        /// By default an action is named after its full type name, so unnamed actions can still be
        /// told apart in logs.
        /// </summary>
        public Action_Base() { this.Name = this.GetType().ToString(); }


        /// <summary>
        /// Undo
        /// </summary>
        public virtual void undo() { }

        /// <summary>
        /// Apply
        /// </summary>
        public virtual void apply() { }

        /// <summary>
        /// Apply Immediate
        /// </summary>
        public virtual void applyImmediate() { }
        /// <summary>
        /// Hook for the end of an action's life; the base does nothing.
        /// </summary>
        public virtual void finalize() { }

        /// <summary>
        /// Resolves the target path through the given delegate, after which Target returns the
        /// resolved object.
        /// </summary>
        public virtual object resolve(ObjectPathResolverDel del) { return this.TargetPath.resolve(del); }

        [XmlIgnore]
        public object Target {get{return this.TargetPath.Object;}}
        public virtual ObjectPath TargetPath { get { return this._TargetPath; } set { this._TargetPath = value; } }
    }
}
