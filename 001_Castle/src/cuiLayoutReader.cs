/*
 * Declares a layout source returning the top window and all windows, plus their data records.
 */
using System.Collections.Generic;
namespace Castle
{
	public interface cuiLayoutReader
	{
		cuiWindow getTopWindow();

		cuiWindowDataType getTopWindowDataType();

		List<cuiWindow> getWindows();

		List<cuiWindowDataType> getWindowsDataType();
	}
}
