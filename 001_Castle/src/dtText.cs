/*
 * Holds a text value whose raw form can embed $id references to other texts, resolves them into a
 * display string and keeps that string current. Raw text enters through makeText or RawValue.
 * interpret walks it, swaps each $id for the referenced text's DomValue, subscribes to that text's
 * OnValueChange and builds a TextDOM from the result. When a referenced text changes,
 * referencesValueChange reinterprets and fires this text's own OnValueChange, so updates flow down
 * chains of dependents. Each instance is registered with its dtManager by UID, and UID and
 * setManager re-register it when either changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security;
using System.Threading;
using System.Xml.Serialization;

namespace Castle
{
    public class dtText : dtManagedObject, dtTextInterface, dtAliasable
    {
        /// <summary>
        /// Characters allowed inside a reference ID. An ID must also end in a letter or digit
        /// (finalCharacterPattern), so "$item.name." yields the ID "item.name" and leaves the
        /// trailing dot as text.
        /// </summary>
        protected const string midCharacterPattern = "[a-zA-Z0-9\\._]";
        private static Regex _midCharacterRegex;
        protected const string finalCharacterPattern = "[a-zA-Z0-9]";
        private static Regex _finalCharacterRegex;

        /// <summary>
        /// Uses the global manager and an empty UID, giving XmlSerializer the public parameterless
        /// constructor it needs.
        /// </summary>
        public dtText() : base(dtManager.getDTManager(), string.Empty) { }

        /// <summary>
        /// A text built here with a manager is registered in it at once, before any raw value is
        /// set.
        /// </summary>
        protected dtText(dtManager manager, string uid) : base(manager, uid)
        {
            if (manager != null)
            {
                manager.addText(this);
            }
        }

        /// <summary>
        /// Returns the manager's existing text for uid when there is one, otherwise a new
        /// registered text. forceCreate, an empty uid or a null manager always builds a new object.
        /// In either case rawValue then goes through RawValue, so an existing text is overwritten,
        /// reinterpreted and its listeners told, but only if the value differs.
        /// </summary>
        public static dtText makeText(dtManager manager, string uid, string rawValue = "", bool forceCreate = false)
        {
            dtTextInterface ti = null;

            // replace spaces in uid
            uid = uid.Replace(' ', '\0');

            if ((manager != null) && (uid != string.Empty) && (!forceCreate))
            {
                if (manager.existsText(uid))
                {
                    ti = manager.getText(uid, true);
                }
                else
                {
                    ti = new dtText(manager, uid);
                }
            }
            else
            {
                ti = new dtText(manager, uid);
            }

            ti.RawValue = rawValue;
            return (dtText)ti;
        }

        public static dtText makeText(string uid, string rawValue, bool forceCreate = false)
        {
            return makeText(dtManager.getDTManager(), uid, rawValue, forceCreate);
        }

        ~dtText()
        {
        }

        //---------------------------------------------------
        //public methods
        //---------------------------------------------------

        public void addOnValueChangeDelegate(Defines.SetStringDelegate func)
        {
            OnValueChange += func;
        }

        /// <summary>
        /// Reinterprets now; returns false only when interpret is already running on this object.
        /// </summary>
        public bool isValid()
        {
            return interpret();
        }

        /// <summary>
        /// Changing this does not reinterpret; it takes effect at the next interpret, for example
        /// the next RawValue change.
        /// </summary>
        [XmlIgnore]
        public bool AllowReferences
        {
            get
            {
                return allowReferences;
            }
            set
            {
                allowReferences = value;
            }
        }

        /// <summary>
        /// Rebuilds cachedValue and dom from rawValue. "$$" becomes a literal "$" and "$id" is
        /// replaced by the referenced text's DomValue. Example: "Cost $$5: $price." with price
        /// resolving to "12" gives "Cost $5: 12.".
        /// </summary>
        protected bool interpret()
        {
            if (!allowReferences)
            {
                // With references off, the raw text is only markup-escaped, so "a<b" becomes
                // "a&lt;b". Dollar signs are left as typed and nothing is subscribed.
                cachedValue = SecurityElement.Escape(rawValue);
                dom = new TextDOM(cachedValue);
                return true;
            }

            // Guards against re-entry on the same object, such as a change notification that loops
            // back while the walk runs; the nested call returns false and the outer pass finishes.
            if (recursedInterpretation)
            {
                return false;
            }

            recursedInterpretation = true;

            // clear out old references
            int i;
            dtTextInterface t;
            for (i = 0; i < references.Count; i++)
            {
                t = references[i];
                t.OnValueChange -= referencesValueChange;
            }
            references.Clear();
            cachedValue = string.Empty;

            string refID;
            string remainder = rawValue;

            // With no "$" the raw text is used unchanged.
            if ((rawValue != null) && (!rawValue.Contains("$")))
            {
                cachedValue = remainder;
            }
            else if (remainder != null)
            {
                // Each pass consumes at least one character, so the loop ends.
                while (remainder.Length > 0)
                {
                    // Reference
                    if (remainder[0] == '$')
                    {
                        // Escaped dollar sign
                        if ((remainder.Length > 1) && (remainder[1] == '$'))
                        {
                            cachedValue += remainder[0];
                            remainder = remainder.Remove(0, 2);
                        }
                        // Reference
                        else if (isReference(remainder, out remainder, out refID))
                        {
                            dtTextInterface t2= null;

                            if (Manager != null)
                            {
                                // An unknown ID gets a placeholder in the global manager whose raw
                                // value "$$id" interprets to the literal "$id". That shows until
                                // the placeholder's RawValue is set, and its change event then
                                // reinterprets this text.
                                if (!Manager.existsText(refID))
                                {
                                    // placeholder reference, it'll update when we get our data
                                    t2 = makeText(dtManager.getDTManager(), refID, "$$" + (refID));
                                }
                                else
                                {
                                    t2 = Manager.getText(refID, true);
                                }
                            }
                            else
                            {
                                // A text with no manager looks IDs up in the global manager. If
                                // none is found, the reference is kept as "$id" and nothing is
                                // subscribed.
                                t2 = dtManager.getDTManager().getText(refID);
                            }

                            if (t2 != null)
                            {
                                references.Add(t2);
                                t2.OnValueChange += referencesValueChange;

                                // Splices in the referenced text's DomValue, not its Value.
                                cachedValue += t2.DomValue;
                            }
                            else
                            {
                                cachedValue += "$" + refID;
                            }
                        }
                        else
                        {
                            cachedValue += remainder[0];
                            remainder = remainder.Remove(0, 1);
                        }
                    }
                    // Not A Reference
                    else
                    {
                        cachedValue += remainder[0];
                        remainder = remainder.Remove(0, 1);
                    }
                }
            }
            else
            {
                // A null rawValue leaves an empty value; the DOM is still rebuilt and true
                // returned.
                Debug.LogWarning("dtText.interpret failed on [" + UID + "] the RawValue is null");
            }

            // Manager is passed to the DOM here, while the references-off path and the Dom getter
            // build it without one.
            dom = new TextDOM(cachedValue, null, Manager);
            recursedInterpretation = false;

            return true;
        }

        /// <summary>
        /// The argument is ignored. Reinterpretation reads the referenced texts again, and
        /// listeners receive this text's new Value.
        /// </summary>
        protected void referencesValueChange(string val)
        {
			interpret();

			if (dn != null) 
			{
				dn(Value);
			}
		}

        /// <summary>
        /// Succeeds only for a "$" followed by at least one ID character. On success refID holds
        /// the ID and remainder the text after it.
        /// </summary>
        private bool isReference(string input, out string remainder, out string refID)
        {
            bool result = true;
            refID = string.Empty;
            remainder = input;

            if (input.Length < 2)
            {
                return false;
            }

            if (input[0] == '$')
            {
                result &= midCharacter(input.Substring(1), out remainder, ref refID);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Built on first use and then shared by all instances.
        /// </summary>
        protected static Regex midCharacterRegex
        {
            get
            {
                if (_midCharacterRegex == null)
                {
                   _midCharacterRegex = new Regex(midCharacterPattern);
                }

                return _midCharacterRegex;
            }
        }

        /// <summary>
        /// Greedy and recursive, one call per character, so recursion depth grows with ID length.
        /// It first tries to extend the ID through the rest of the input, and only if that fails
        /// ends the ID at the current character via finalCharacter. In "item.name." the last dot
        /// cannot end an ID, so the result is "item.name".
        /// </summary>
        private bool midCharacter(string input, out string remainder, ref string refID)
        {
            remainder = input;
            string _remainder = string.Empty;
            string _refID = string.Empty;

            if (input.Length == 0)
            {
                return false;
            }

            if (midCharacterRegex.IsMatch(input.Substring(0, 1)))
            {
                if (midCharacter(input.Substring(1), out _remainder, ref _refID))
                {
                    refID += input[0];
                    refID += _refID;
                    remainder = _remainder;
                    return true;
                }
            }

            if (finalCharacter(input, out _remainder, ref _refID))
            {
                refID += _refID;
                remainder = _remainder;
                return true;
            }

            return false;
        }

        protected static Regex finalCharacterRegex
        {
            get
            {
                if (_finalCharacterRegex == null)
                {
                    _finalCharacterRegex = new Regex(finalCharacterPattern, RegexOptions.IgnoreCase);
                }

                return _finalCharacterRegex;
            }
        }

        /// <summary>
        /// Accepts one letter or digit as the ID's last character; midCharacter has already
        /// rejected empty input.
        /// </summary>
        private bool finalCharacter(string input, out string remainder, ref string refID)
        {
            remainder = input;

            if (finalCharacterRegex.IsMatch(input.Substring(0, 1)))
            {
                refID += input[0];
                remainder = input.Remove(0, 1);
                return true;
            }

            return false;
        }

        //-----------------------------
        // dtText Class Properties
        //-----------------------------

        public override string UID
        {
            get { return uid; }
            // The manager keys texts by UID, so the text is removed under the old UID and added
            // back under the new one. The manager reference is saved first and written back before
            // re-adding.
            set
            {
                if (value != uid)
                {
                    dtManager oldMgr = manager;

                    if (oldMgr != null)
                    {
                        oldMgr.removeText(this);
                    }

                    uid = value;
                    manager = oldMgr;

                    if (oldMgr != null)
                    {
                        oldMgr.addText(this);
                    }
                }
            }
        }

        [XmlIgnore]
        public string Value
        {
            // Resolved text as rendered by the DOM's top node; falls back to cachedValue only
            // while no DOM exists.
            get
            {
                if (dom != null)
                {
                    return dom.TopNode.ToString();
                }

                return cachedValue;
            }
        }

        [XmlIgnore]
        public string DomValue
        {
            // The DOM's own value; this is what other texts splice in for a $id.
            get
            {
                if (dom != null)
                {
                    return dom.DomValue;
                }

                return cachedValue;
            }
        }

        public virtual string RawValue
        {
            get
            {
                return rawValue;
            }
            // Assigning the current value does nothing: no reinterpretation and no event.
            set
            {
                if (value != rawValue)
                {
                    rawValue = value;
                    interpret();

                    if (dn != null)
                    {
                        dn(Value);
                    }
                }
            }
        }

        [XmlIgnore]
        public TextDOM Dom
        {
            // Built lazily from cachedValue if interpret has not run yet.
            get
            {
                if (dom == null)
                {
                    dom = new TextDOM(cachedValue);
                }

                return dom;
            }
        }


        //----------------------------------------------------
        // events
        //----------------------------------------------------

        public event Defines.SetStringDelegate OnValueChange
        {
            // Compare-and-swap loop: it retries whenever dn changed between the read and the swap,
            // so concurrent subscriptions are not lost.
            add
            {
                Defines.SetStringDelegate priorHandler;
                do
                {
                    priorHandler = dn;
                }
                while(Interlocked.CompareExchange(ref dn, priorHandler + value, priorHandler) != priorHandler);
            }
            // Same retry loop for removal.
            remove
            {
                Defines.SetStringDelegate priorHandler;
                do
                {
                    priorHandler = dn;
                }
                while(Interlocked.CompareExchange(ref dn, priorHandler - value, priorHandler) != priorHandler);
            }
        }

        /// <summary>
        /// Captures the raw value, so references are stored in their "$id" form rather than
        /// resolved.
        /// </summary>
        public virtual dtTextData getTextData()
        {
            dtTextData data = new dtTextData();

            data._uid = this.UID;
            data._value = this.RawValue;

            return data;
        }

        /// <summary>
        /// True when the text belongs to no manager.
        /// </summary>
        public bool isLocal()
        {
            return this.Manager == null;
        }

        // HELPER
        public void fileEvent(cmEvent.EventPriority prio = cmEvent.EventPriority.VERBOSE)
        {
            // Posts the raw value as a DATA event under this text's UID, with priority VERBOSE by
            // default.
            cmEvent evt = cmEvent.makeEvent(getUID(), cmEvent.EventClass.DATA, prio, cmEvent.EventInstance.INSTANCE, "dtText.setRawValue", rawValue, cmEvent.EventAccess.PUBLIC);
            cmManager.get().addEvent(evt);
        }

        protected TextDOM dom;
        private Defines.SetStringDelegate dn;
        /// <summary>
        /// Texts this one is subscribed to; rebuilt on each interpret that has references enabled.
        /// </summary>
        protected List<dtTextInterface> references = new List<dtTextInterface>();
        protected bool allowReferences = true;
        protected string rawValue = string.Empty;
        /// <summary>
        /// Resolved string from the last interpret, before the DOM is built from it.
        /// </summary>
        private string cachedValue = string.Empty;
        private bool recursedInterpretation = false;

        private bool initRemove = false;

        /// <summary>
        /// The field is cleared before removal from the old manager, then set to mgr and registered
        /// there. Passing null leaves the text local, as isLocal reports.
        /// </summary>
        public void setManager(dtManager mgr)
        {
            dtManager oldMgr = manager;
            manager = null;

            if (oldMgr != null)
            {
                oldMgr.removeText(this);
            }

            manager = mgr;
            if (manager != null)
            {
                manager.addText(this);
            }
        }
    }
}
