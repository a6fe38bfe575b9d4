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
		/// With saveNow set the settings are written at once; pass false to merge rapid calls
		/// into one debounced write.
		/// </summary>
		void Save(bool saveNow = true);

		#endregion Methods
	}
}
