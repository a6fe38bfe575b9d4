using CyviNor.Settings;

namespace CyviNor.Services
{
	/// <summary>
	/// Owns the loaded AppSettings and writes them to SettingsFilePath.
	/// </summary>
	public interface IAppSettingsManager
	{
		#region Properties

		AppSettings Settings { get; }

		string SettingsFilePath { get; }

		string SettingsDataString { get; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// With debounce set, rapid calls may be merged into one write; pass false to write at
		/// once.
		/// </summary>
		void Save(bool debounce = true);

		#endregion Methods
	}
}
