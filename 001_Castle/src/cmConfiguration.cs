using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Castle
{
	/// <summary>
	/// Class for holding information needed for the dataservice access to server
	/// </summary>
	public class cmConfiguration
	{
		public const string CONF_NAME = "server.conf";
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public cmConfiguration ()
		{
		}
		
		/// <summary>
		/// Writes the configuration to a file based on path
		/// </summary>
		public static bool Write( string path, cmConfiguration conf )
		{
			// Serializes only the public fields below; CONF_NAME, being a constant, is not
			// written.
			XmlSerializer xml_ser 	= new XmlSerializer( typeof( cmConfiguration ) );
			// If Serialize throws, this writer is not closed.
			StreamWriter writer 	= new StreamWriter( path );
			
			xml_ser.Serialize( writer, conf );
			writer.Close(  );
			return true;
		}
		
		/// <summary>
		/// Reads the configuration from file, returns true for success, false other wise
		/// </summary>
		public static bool Read( string path, out cmConfiguration conf )
		{
			conf = null;
			bool result 			= false;
			XmlSerializer xml_ser 	= new XmlSerializer( typeof( cmConfiguration ) );
			StreamReader reader 	= new StreamReader( path );
			XmlTextReader xreader 	= new XmlTextReader( reader );
			xreader.XmlResolver 	= null;

			// Returns false without throwing when the root element is not a cmConfiguration,
			// leaving conf null.
			if( xml_ser.CanDeserialize( xreader ) )
			{
				conf = (cmConfiguration) xml_ser.Deserialize( xreader );
				result = true;
			}
			
			reader.Close(  );
			return result;
		}
		
		public ServerType Server;
		public string ApiVersion;
		public string ServerURL;
		public string AuthenticationURL;
		public string AssignmentURL;
		public string MetricURL;
		public string ForgotPasswordURL;
		public string ProxyURL;
		public string DataSaveURL;

		/// <summary>
		/// Serialized by member name, so renaming a member breaks reading of existing files.
		/// </summary>
		public enum ServerType
		{
			SABLEv2,
			SABLEv1,
			SABLE,
			RESEARCH,
		}

	}
}
