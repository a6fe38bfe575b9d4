/*
 * Reads a settings XML file left by an older version of the app and copies its values into the
 * current AppSettings object. MigrateSettingsV3toV4 checks its inputs, then builds a
 * MigrationHelper that loads the file once. It pulls each setting by name through GetValue, which
 * falls back to a default when a value is absent or unreadable. Some old values are reshaped on
 * the way, such as two booleans folded into one kill-switch mode, and a password decrypted with
 * Windows DPAPI and then re-encrypted for the new store. The settings object is updated in place
 * and marked as migrated at the end.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml;
using UILib.Extensions;
using VpnSDK.Enums;

namespace CyviNor.Helpers
{
	public class MigrationHelper
	{
		/// <summary>
		/// Loaded once in the constructor and read by every GetValue call; nothing reassigns it
		/// afterwards.
		/// </summary>
		XmlDocument settingDocument;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MigrationHelper(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException(nameof(path));
			}

			if (!File.Exists(path))
			{
				throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Migration xml file is not found at path ({0})", path), path);
			}

			settingDocument = new XmlDocument();
			settingDocument.XmlResolver = null; // this is need because we don't use any external dtd file
			// Load throws on a file that isn't well-formed XML, so a bad file fails construction
			// instead of failing each lookup.
			settingDocument.Load(path);
		}

		/// <summary>
		/// Entropy handed to ProtectedData.Unprotect for the old password; DPAPI only decrypts when
		/// it matches the entropy the data was protected with.
		/// </summary>
		static readonly byte[] _v3entropy = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MigrateSettingsV3toV4(string xmlPath, CyviNor.Settings.AppSettings currentSettings)
		{
			if (string.IsNullOrEmpty(xmlPath))
			{
				throw new ArgumentNullException(nameof(xmlPath));
			}
			if (!File.Exists(xmlPath))
			{
				throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Migration xml file is not found at path ({0})", xmlPath), xmlPath);
			}
			if (currentSettings == null)
			{
				throw new ArgumentNullException(nameof(currentSettings));
			}

			MigrationHelper migrator = new MigrationHelper(xmlPath);

			currentSettings.BetaOptIn = migrator.GetValue("BetaOptIn", false);
			currentSettings.Culture = migrator.GetValue("Culture", "en-US");
			currentSettings.IsSpeechActive = migrator.GetValue("Speech", false);

			var closeStyle = migrator.GetValue("CloseStyle", "HideToSystemTray");
			// Exact, case-sensitive comparison. A missing setting yields HideToSystemTray through
			// the default, and any other stored text, e.g. "quitapplication", falls to
			// ShowDialogAndAsk.
			if (closeStyle.Equals("QuitApplication"))
			{
				currentSettings.CloseStyle = CyviNor.Enums.ApplicationCloseType.QuitApplication;
			}
			else if (closeStyle.Equals("HideToSystemTray"))
			{
				currentSettings.CloseStyle = CyviNor.Enums.ApplicationCloseType.HideToSystemTray;
			}
			else
			{
				currentSettings.CloseStyle = CyviNor.Enums.ApplicationCloseType.ShowDialogAndAsk;
			}

			currentSettings.StartAppOnWindowsStartup = migrator.GetValue("StartAppOnWindowsStartup", false);
			currentSettings.StartAppHiddenOnWindowsStartup = migrator.GetValue("StartAppHiddenOnWindowsStartup", false);

			currentSettings.Network.AutoReconnect = migrator.GetValue("AutoReconnect", false);
			// Two old booleans become one mode. KillSwitch true with WhiteListOnlyTunnelApp true
			// gives WithTunnelAppProcess, and KillSwitch true alone gives WithoutTunnelAppProcess.
			// KillSwitch false gives Disabled whatever the other value says.
			if (migrator.GetValue("KillSwitch", false))
			{
				currentSettings.Network.KillSwitch = migrator.GetValue("WhiteListOnlyTunnelApp", false) ? KillSwitchType.WithTunnelAppProcess : KillSwitchType.WithoutTunnelAppProcess;
			}
			else
			{
				currentSettings.Network.KillSwitch = KillSwitchType.Disabled;
			}
			currentSettings.Network.BlockNetworkInterfaces = migrator.GetValue("BlockNetworkInterfaces", false);
			currentSettings.Network.DNSLeakProtection = migrator.GetValue("DNSLeakProtection", true);
			currentSettings.Network.IPv6LeakProtection = migrator.GetValue("IPv6LeakProtection", true);
			currentSettings.Network.ReconnectTries = migrator.GetValue("ReconnectTries", 10);

			currentSettings.Vpn.SelectedServer = migrator.GetValue("SelectedServer", string.Empty);
			currentSettings.Vpn.SelectedCountry = migrator.GetValue("SelectedCountry", string.Empty);
			currentSettings.Vpn.SelectedCity = migrator.GetValue("SelectedCity", string.Empty);

			// Favourites are added onto the list the settings already hold rather than replacing
			// it; a missing or empty collection adds nothing.
			var favorites = migrator.GetValue<StringCollection>("FavoriteLocations", null);
			if (favorites?.Count > 0)
			{
				foreach (var favorite in favorites)
				{
					currentSettings.Vpn.FavoriteLocations.Add(favorite);
				}
			}

			currentSettings.Vpn.LastConnectedCity = migrator.GetValue<string>("LastConnectedCity", null);
			currentSettings.Vpn.LastConnectedServer = migrator.GetValue<string>("LastConnectedServer", null);
			// True when the stored text is anything other than ConnectToFastestServer; a missing
			// setting compares the default with itself and gives false.
			currentSettings.Network.ConnectOnCyviNorStartup = !migrator.GetValue("ConnectOnCyviNorStartup", "ConnectToFastestServer").Equals("ConnectToFastestServer");

			currentSettings.User.Username = migrator.GetValue<string>("Username", null);
			// The old password is decrypted with the old scheme, then encrypted again with
			// App.Entropy through the Encrypt extension.
			currentSettings.User.Password = UnprotectString(migrator.GetValue<string>("Password", null)).Encrypt(App.Entropy);
			currentSettings.Vpn.ConnectionProtocol = migrator.GetValue<NetworkConnectionType>("ConnectionProtocol", NetworkConnectionType.OpenVPN);
			currentSettings.Vpn.OpenVpnProtocol = migrator.GetValue<NetworkProtocolType>("OpenVpnProtocol", NetworkProtocolType.UDP);
			currentSettings.Vpn.Port = migrator.GetValue<ushort>("Port", 1194);
			currentSettings.Vpn.Scramble = migrator.GetValue("ScrambleEnabled", false);

			// Set last, so it is only reached when every assignment above has run without
			// throwing.
			currentSettings.IsMigratedFromV3ToV4 = true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetValue<T>(string propertyName, T defaultValue)
		{
			T val = defaultValue;

			try
			{
				// Looks for a settings/setting element under the root, matched by its name
				// attribute; with no match the default is returned unchanged.
				var propertyNode = settingDocument.DocumentElement.SelectSingleNode("./settings/setting[@name='" + propertyName + "']");
				if (propertyNode != null)
				{
					if (typeof(T).IsEnum)
					{
						// Enum.Parse here is case-sensitive and also accepts numeric text; text
						// that matches no member throws, is caught below, and leaves the default.
						val = (T)Enum.Parse(typeof(T), propertyNode.InnerText);
					}
					else if (typeof(T) == typeof(StringCollection))
					{
						// A string collection is stored as one <string> element per entry, as
						// XmlSerializer writes it; its text as a whole cannot be converted.
						var collection = new StringCollection();
						foreach (XmlNode item in propertyNode.SelectNodes(".//string"))
						{
							collection.Add(item.InnerText);
						}
						val = (T)(object)collection;
					}
					else
					{
						// Invariant culture keeps parsing independent of the user's locale, e.g.
						// "10" becomes int 10 for ReconnectTries and "True" becomes true; a failed
						// conversion leaves the default.
						val = (T)Convert.ChangeType(propertyNode.InnerText, typeof(T), CultureInfo.InvariantCulture);
					}
				}
			}
			catch
			{
			}

			return val;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		static string UnprotectString(string encryptedText)
		{
			if (string.IsNullOrEmpty(encryptedText))
			{
				return null;
			}
			string plainText;
			try
			{
				// Base64-decodes the text and decrypts it with DPAPI for the current Windows user,
				// so only the account that protected it can read it back; bad base64 or a failed
				// decrypt returns null, just like empty input.
				plainText = System.Text.Encoding.Default.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), _v3entropy, DataProtectionScope.CurrentUser));
			}
			catch (Exception)
			{
				return null;
			}

			return plainText;
		}

	}
}
