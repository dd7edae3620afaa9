using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// Lets a window be saved as window data or attributes, and rebuilt from them.
	/// </summary>
	public interface cuiWindowSerializable
	{
		/**
		 *  Get the Unity Type of cuiWindow.
		 */
		System.Type     getUnityType();
		cuiWindowDataType getWindowData();
		List<cuiAttributePair> getWindowDataAttributes();
		/// <summary>
		/// Merges the given data into the window instead of replacing all of its data.
		/// </summary>
		void            mergeWindowData( cuiWindowDataType wdt );
		void            setWindowDataAttributes( List<cuiAttributePair> attrList );
	} //end cuiWindowSerializable
}
