using UnityEngine;

namespace Castle.Serialization
{
	/// <summary>
	/// Scene component that owns the program's server connection: at start it finds server.conf
	/// and makes the connection that the configuration names.
	/// </summary>
	public class CastleSetup : MonoBehaviour, AuthenticateUser_Starter.CastleSetupTemp
	{
		/// <summary>
		/// Which of the server's sites the program reports to.
		/// </summary>
		public enum cogentSite
		{
			staging,
			production
		}

		public static CastleSetup inst;

		public string applicationName = string.Empty;
		public cogentSite site = cogentSite.production;

		public cmWebConnectionInterface castleConnection { get; set; }

		private void Awake()
		{
			inst = this;
		}

		private void Start()
		{
			cmConfiguration config;
			if (castleConnection == null && cmFactory.tryFindConfiguration(applicationName, out config))
			{
				castleConnection = cmFactory.make(applicationName, string.Empty, config);
			}
		}
	}
}
