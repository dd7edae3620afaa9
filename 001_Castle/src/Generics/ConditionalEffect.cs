/*
 * Adds a list of effect actions to a conditional event: when the condition fires, every effect is
 * applied and then the inherited Event is raised. start is the entry point. It resolves the
 * effects' targets first, then either resumes from an already-fired state as
 * ReapplyOnStartBehavior says, or resolves the event paths so the condition starts being watched.
 * apply, applyImmediate, undo and finalize each forward the same call to every effect in list
 * order.
 */
using System;
using System.Collections.Generic;
using Castle.Serialization;
using System.Xml.Serialization;
using UnityEngine;
using Castle.Utilities;

namespace Castle.Generics
{
    /// <summary>
    /// ConditionalEffect.
    /// Applies effects when a configuration of observable methods are hit.
    /// </summary>
    [XmlType("Castle.Generics.ConditionalEffect")]
    public class ConditionalEffect : ConditionalEvent, iSerializable, iNamed, iGloballyUniqueID
    {       
        /// <summary>
        /// Consulted only by start, and only when fired is already true. None means that start
        /// neither reapplies the effects nor restarts the timer.
        /// </summary>
        public enum ReapplyOptions
        {
            None,
            ReapplyImmediately,
            RestartTimer
        };

        public ReapplyOptions ReapplyOnStartBehavior;

        private string name = "ConditionalEffect";

        /// <summary>
        /// Name of the ConditionalEffect
        /// </summary>
        [XmlAttribute]
        public string Name
        {
        get { return this.name; }
        set { this.name = value; }
        }

        private string uid = string.Empty;
        
        /// <summary>
        /// UID of the ConditionalEffect. Globally Unique.
        /// </summary>
        [XmlAttribute]
        public string UID
        {
            get { return this.uid; }
            set { this.uid = value; }
        }


        private List<Action_Base> actions = new List<Action_Base>();

        /// <summary>
        /// Effects that will be applied on firing this conditional.
        /// </summary>
        [XmlElement("Effect")]
        public List<Action_Base> Effects { 
            get { return this.actions; } 
            set { this.actions = value; }
        }

        /// <summary>
        /// Both constructors give the instance a fresh UID. When XmlSerializer builds one through
        /// the parameterless constructor, a UID attribute in the data then replaces it.
        /// </summary>
        public ConditionalEffect() {this.generateGUID();}
        public ConditionalEffect(bool fireIfNoEventDefined) : base(fireIfNoEventDefined) {this.generateGUID();}
        /// <summary>
        /// Uses the full text of a new GUID as the id.
        /// </summary>
        public void generateGUID() { UID = (System.Guid.NewGuid()).ToString(); }


        /// <summary>
        /// Effect targets are resolved before anything can apply them, because applyImmediate or a
        /// later firing reads each effect's Target.
        /// </summary>
        public void start(ObservableEventPathResolverDel EventPathResolver, ObjectPathResolverDel del)
        {           
            resolveEffectTargets(del);
            // The pending timer is stopped before any reapply, so a timer started earlier cannot
            // fire a second time alongside the reapplied effects.
            if (fired)
            {
                stopTimer();
                if (ReapplyOnStartBehavior == ReapplyOptions.ReapplyImmediately)
                {
                    applyImmediate();
                }
                else if (ReapplyOnStartBehavior == ReapplyOptions.RestartTimer)
                {
                    // Goes through startTimer, so the effects are applied again after
                    // FireDelay_Sec, by way of fireTheEvent, and Event is raised once more.
                    startTimer();
                }
            }
            else
            {
                // Only the not-yet-fired path subscribes to the event paths; when fired is already
                // true, start leaves the paths unresolved.
                this.resolve(EventPathResolver);    
            }
        }

        /// <summary>
        /// Sealing stops subclasses from changing how event paths are resolved; the call goes
        /// straight to ConditionalEvent.resolve.
        /// </summary>
        public sealed override void resolve(ObservableEventPathResolverDel EventPathResolver)
        {
            base.resolve(EventPathResolver);
        }

        
        public void resolveEffectTargets(ObjectPathResolverDel del)
        {
            // The list can be replaced through the Effects setter, including with null, so every
            // loop here checks for null before walking it.
            if (this.Effects != null)
            {
                for (int a = 0; a < this.Effects.Count; a++)
                {
                    Effects[a].resolve(del);
                }
            }
        }
        

        public void undo()
        {
            if(this.Effects != null)
            {
                for(int a=0; a<this.Effects.Count; a++)
                {
                    Effects[a].undo();

                }
            }
        }

        public void apply()
        {
            if(this.Effects != null)
            {
                for(int a=0; a<this.Effects.Count; a++)
                {
                    Effects[a].apply();
                   
                }
            }
        }

        public void applyImmediate()
        {
            if (this.Effects != null)
            {
                for (int a = 0; a < this.Effects.Count; a++)
                {
                    Effects[a].applyImmediate();
                }
            }
        }

        public void finalize()
        {
            if(this.Effects != null)
            {
                for (int a = 0; a < this.Effects.Count; a++)
                {
                    Effects[a].finalize();

                }
            }
        }

        /// <summary>
        /// The effects are applied before Event fires, so listeners see the changes already made.
        /// </summary>
        protected override void fireTheEvent()
        {
            apply();
            Event.fire(this);
        }
    }
    
}
