using System.Runtime.CompilerServices;

namespace CyviNor.Settings
{
    /// <summary>
    /// Both strings stay null until set. Only the password is stored in encrypted form.
    /// </summary>
    public class UserSettingsSection : JsonBase
    {
        private string? _username;
        /// <summary>
        /// Stored encrypted (DPAPI, base64); callers encrypt and decrypt it with App.Entropy.
        /// </summary>
        private string? _password;
        /// <summary>
        /// The tutorial shows at startup until this flag is cleared.
        /// </summary>
        private bool _showStartupTutorial = true;

        public string? Username
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _username;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _username, value);
        }

        public string? Password
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _password;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _password, value);
        }

        public bool ShowStartupTutorial
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _showStartupTutorial;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _showStartupTutorial, value);
        }
    }
}
