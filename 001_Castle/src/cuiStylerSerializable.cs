/*
 * Serializes a styler as a data object or attribute pairs, and restores it by merging data or
 * setting attributes.
 */
using System.Collections.Generic;

namespace Castle
{
	public interface cuiStylerSerializable
	{
		/**
		 *  Get the Unity Type of cuiStyler.
		 */
		System.Type     getUnityType();
		cuiStylerDataType getSerialData();
		List<cuiAttributePair> getSerialAttributes();
		void            mergeSerialData( cuiStylerDataType wdt );
		/// <summary>
		/// When relativeTo is omitted, it defaults to null.
		/// </summary>
		void            setSerialAttributes( List<cuiAttributePair> attrList,
		                                     cuiWindow relativeTo = null );
	} //end cuiStylerSerializable
}
