/*
 * Wraps a VPN location as a map pin holding its coordinates, titles and connection status. Only
 * ConnectionStatus raises change notifications, through Prism's BindableBase.
 */
using MapControl;
using Prism.Mvvm;
using System;
using VpnSDK;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Controls
{
    public class MapAnnotationPushPin : BindableBase
    {
        public MapAnnotationPushPin(ILocationComponent locationComponent, MapControl.Location coordinates, string annotationTitle, string toolTipTitle)
        {
            // CityCode must be non-null or this throws. For that one city the longitude moves 0.4
            // degrees west before it is stored, so -81.6 becomes -82.0.
            if (locationComponent.CityCode.Equals("JAX"))
                coordinates.Longitude = coordinates.Longitude - 0.4;

            LocationComponent = locationComponent;
            Coordinates = coordinates;
            AnnotationTitle = annotationTitle;
            ToolTipTitle = toolTipTitle;
         
        }
        
        #region Setters/Getters
        public string AnnotationTitle { get; set; }
        public string ToolTipTitle { get; set; }

        private ConnectionStatus _connectionStatus;
        public ConnectionStatus ConnectionStatus { get => _connectionStatus; set => SetProperty(ref _connectionStatus, value); }
        public ILocationComponent LocationComponent { get; set; }
        public MapControl.Location Coordinates { get; set; }

        #endregion

        public void SetConnectionStatus(ConnectionStatus status)
        {
            ConnectionStatus = status;
        }
    }
}
