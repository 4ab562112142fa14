namespace ZalreTia.Interfaces.Consts
{
	/// <summary>
	/// Intended for configure both the backend server and the TestFarm Mock server.
	/// </summary>
	public interface IGlobalConfig
	{
		/// <summary>
		/// One address exists per target, and the caller chooses which of them is used.
		/// </summary>
		string AZURE_URL { get; }
		string DEVICE_LOCAL_URL { get; }
		string TEST_FARM_MOCK_SERVER { get; }
	}
}
