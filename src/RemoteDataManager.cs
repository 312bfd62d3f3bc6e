/*
 * Lazily creates and holds one set of remote data services, each wrapping its own remote object
 * over a separate Client. Only the version service is given Client(true).
 */
namespace meltetix
{
	public class RemoteDataManager
	{
		private static RemoteDataManager instance;

		public LoginDataService LoginDataService { get; private set; }

		public TransportDataService TransportDataService { get; private set; }

		public UserDataService UserDataService { get; private set; }

		public ParameterDataService ParameterDataService { get; private set; }

		public VersionDataService VersionDataService { get; private set; }

		private RemoteDataManager()
		{
			LoginDataService = new LoginDataService(new LoginRemote(new Client(false)));
			TransportDataService = new TransportDataService(new TransportRemote(new Client(false)));
			UserDataService = new UserDataService(new UserRemote(new Client(false)));
			ParameterDataService = new ParameterDataService(new ParameterRemote(new Client(false)));
			VersionDataService = new VersionDataService(new VersionRemote(new Client(true)));
		}

		/// <summary>
		/// Replaces the shared instance with freshly built services and clients; references already
		/// taken from Instance keep the old ones.
		/// </summary>
		public static void RenewInstance()
		{
			instance = new RemoteDataManager();
		}

		public static RemoteDataManager Instance
		{
			get
			{
				if (instance == null)
					instance = new RemoteDataManager();

				return instance;
			}
		}
	}
}
