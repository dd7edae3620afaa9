using System.Xml;
using Castle.Serialization;

namespace Castle.Utilities {
	/**
	 * cauSerializable contains a function called serialize() and deserialize().
	 * serialize() must return a XmlNode that can be processed by deserialize function.
	 **/
	public interface cauSerializable
	{
		/// <summary>
		/// Serializes this object into an XmlNode.
		/// </summary>
		/// <returns>Returns an XmlNode object that will be used to recreate
		/// this object.</returns>
		XmlNode serialize();
		
		/// <summary>
		/// Create this object from the given XmlNode and stores values
		/// on it.
		/// </summary>
		/// <param name="node"></param>
		/// <returns>Returns false if there is an error while reading from
		/// the XmlNode.</returns>
		bool deserialize( XmlNode node );
	}
}
