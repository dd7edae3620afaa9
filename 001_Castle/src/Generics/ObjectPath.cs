/*
 * Wraps a path string that converts implicitly to and from string and can later be bound to an
 * object through a caller-supplied resolver delegate. Call resolve before reading Object; get<T>
 * instead returns default when unresolved or mismatched. List splits the path on the shared
 * delimiters.
 */
using System;
using Castle.Serialization;
using System.Xml.Serialization;
using UnityEngine;

namespace Castle.Generics
{
    public class ObjectPath : iSerializable
    {
        protected string _value;
        public ObjectPath()
        {
            _value = string.Empty;
        }

        public ObjectPath( string value )
        {
            _value = value;
        }

        public static implicit operator string( ObjectPath d )
        {
            return d.str;
        }

        public static implicit operator ObjectPath( string d )
        {
            return new ObjectPath( d );
        }

        private bool resolved = false;
        public bool IsResolved
        {
            get{ return resolved; }
        }

        private object _obj;
        public object resolve( ObjectPathResolverDel del )
        {
            // The flag is set before the delegate runs, so a null result still counts as resolved
            // and Object then returns null instead of throwing.
            resolved = true;
            _obj = del( str );
            if ( _obj == null )
            {
                Debug.LogWarning( "ObjectPath.resolve could not find: " + str );
            }
            return _obj;
        }

        public string str
        {
            get { return _value; }
            set { _value = value; }
        }

        [XmlIgnore]
        public object Object
        {
            get
            {
                if ( resolved == false )
                {
                    throw new Exception( "ObjectPath has not been resolved. Call ObjectPath.resolve( del ) to resolve the path before accessing the Object object." );
                }
                return _obj;
            }
        }

        /// <summary>
        /// Yields default(T) when unresolved or when the stored object is not a T, e.g.
        /// get&lt;string&gt;() after resolving to an int returns null.
        /// </summary>
        public T get<T>()
        {
            try
            {
                if ( resolved == true && _obj is T )
                {
                    return (T)_obj;
                }
            }
            catch ( Exception e )
            {
                Debug.LogException( e );
            }
            return default(T);
        }

        public string ToString()
        {
            return _value;
        }

        /// <summary>
        /// Static and mutable, so editing it changes splitting for every instance.
        /// </summary>
        public static char[] DelimList = new char[] { '#' };
        public virtual string[] List
        {
            // "a#b" gives ["a", "b"]; an empty path gives one empty element.
            get{ return _value.Split( DelimList ); }
        }
    }
}
