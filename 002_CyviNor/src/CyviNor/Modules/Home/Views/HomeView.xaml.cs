/*
 * Code-behind for the home map view. Before the XAML loads, it points the Mapbox tile loader's
 * static cache at a TileCache folder under local application data, unless a file cache is already
 * set. Left-button handlers switch the map cursor during a drag, and the Loaded handler passes the
 * map to HomeViewModel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CyviNor.Controls;
using CyviNor.Dtos;
using CyviNor.Events;
using CyviNor.Helpers;
using CyviNor.Helpers.Map;
using Prism.Events;
using UILib.Utils;

namespace CyviNor.Modules.Home.Views
{
    /// <summary>
    ///     Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView
    {
        public HomeView()
        {
          
            // The cache is static, so only the first view to succeed replaces it, and later views
            // skip this block.
            if (!(MapboxTileImageLoader.Cache is MapControl.Caching.ImageFileCache))
            {
                // Any failure here is swallowed: the loader keeps its previous cache and the view
                // is still built.
                try
                {
                    string cacheDirectory = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "CyviNor",
                        "LocalCache",
                        "TileCache");
                    if (!System.IO.Directory.Exists(cacheDirectory))
                        System.IO.Directory.CreateDirectory(cacheDirectory);

                    MapboxTileImageLoader.Cache = new MapControl.Caching.ImageFileCache(cacheDirectory);
                }
                catch { }
            }

            InitializeComponent();
        }


        private void Map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Map.Cursor = Cursors.SizeAll;
        }

        private void Map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Map.Cursor = Cursors.Arrow;
        }

        private void OnMapLoaded(object sender, RoutedEventArgs e)
        {
            ((ViewModels.HomeViewModel)DataContext).MapLoaded(Map);
        }
    }
}
