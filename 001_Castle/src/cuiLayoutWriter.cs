/*
 * Declares a layout sink that writes a top window's data, a data list, or a window list.
 */
using System.Collections.Generic;
namespace Castle
{
	public interface cuiLayoutWriter
	{
		void write(cuiWindowDataType topWindow);

		void write(List<cuiWindowDataType> windows);

		void write(List<cuiWindow> windows);
	}
}
