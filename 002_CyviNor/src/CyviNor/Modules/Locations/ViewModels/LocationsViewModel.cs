/*
 * View model for the locations list. The constructor injects settings, location, connection and
 * SDK services, and the model exposes them for binding. It also persists the list's sort column
 * and direction, and pings cities when a row is expanded. ExpansionCmd routes the bound location
 * through OnExpansionCmd to OnExpansionToggle, which acts only when the item is an ICity.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Commands;
using Prism.Mvvm;

namespace CyviNor.Modules.Locations.ViewModels
{
    public class LocationsViewModel : BindableBase
    {
        private CyviNor.Services.AppSettingsManager _appSettingsManager;

        private CyviNor.ViewModels.Services.LocationService _locationService;

        private CyviNor.ViewModels.Services.ConnectionService _connectionService;

        private VpnSDK.Interfaces.ISDKInternal _sdk;

        private DelegateCommand<VpnSDK.Interfaces.ILocationComponent> _expandCmd;

        public CyviNor.Settings.AppSettings AppSettings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Not cached here: each access reads the manager's current Settings property.
                return _appSettingsManager.Settings;
            }
        }

        public CyviNor.ViewModels.Services.LocationService LocationService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _locationService;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _locationService = value;
            }
        }

        public CyviNor.ViewModels.Services.ConnectionService ConnectionService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _connectionService;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _connectionService = value;
            }
        }

        public VpnSDK.Interfaces.ISDKInternal SDK
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _sdk;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _sdk = value;
            }
        }

        public DelegateCommand<VpnSDK.Interfaces.ILocationComponent> ExpansionCmd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance. No CanExecute predicate is supplied, so the command always
                // reports that it can run.
                if (_expandCmd == null) { _expandCmd = new DelegateCommand<VpnSDK.Interfaces.ILocationComponent>(OnExpansionCmd); }
                return _expandCmd;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        public LocationsViewModel(CyviNor.Services.AppSettingsManager appSettingsManager, CyviNor.ViewModels.Services.LocationService locationService, CyviNor.ViewModels.Services.ConnectionService connectionService, VpnSDK.Interfaces.ISDKInternal sdk)
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        {
            // The settings manager is kept only in its field. The other three dependencies are
            // also exposed through public getters with private setters.
            _appSettingsManager = appSettingsManager;
            LocationService = locationService;
            ConnectionService = connectionService;
            SDK = sdk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveSortInformation(string columnName, ListSortDirection direction)
        {
            // Writes the column name and direction into the settings object as given, with no
            // check on the column name, and then saves through the manager.
            AppSettings.LocationsOrderBy = columnName;
            AppSettings.LocationsOrderDirection = direction;
            _appSettingsManager.Save(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnExpansionToggle(VpnSDK.Interfaces.ILocationComponent locationSelected)
        {
            // The pattern match filters the component: PingAll is called only for a city, while
            // any other component type, or null, is ignored.
            if (locationSelected is VpnSDK.Interfaces.ICity city)
            {
                city.PingAll();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnExpansionCmd(VpnSDK.Interfaces.ILocationComponent location)
        {
            // The command handler does nothing itself beyond forwarding the bound location to
            // OnExpansionToggle.
            this.OnExpansionToggle(location);
        }
    }
}
