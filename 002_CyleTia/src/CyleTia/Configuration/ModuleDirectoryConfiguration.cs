/*
 * Provides a plain settings holder for a module directory, with no base class and no serialization
 * interface.
 */
using Castle;

using UnityEngine;

namespace CyleTia.Configuration
{
	public class ModuleDirectoryConfiguration
	{
		public ModuleDirectoryConfiguration()
		{
		}	

		public bool InitializeWithDefaultXMLStub; // Initialize activeData with defaultXMLStub

		public string DefaultXMLStub;

		public DirectoryConfiguration DirectoryConfig;
	}
}
