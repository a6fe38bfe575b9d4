/*
 * Shell view model contract with a settable main content control, a title, an SDK handle and an
 * authentication flag.
 */
using System.Windows.Controls;
using VpnSDK.Interfaces;

namespace CyviNor.ViewModels
{
	public interface IShellViewModel
	{
		#region Properties

		UserControl MainContent { get; set; }

		string Title { get; set; }
		ISDKInternal SDK { get; set; }
		bool IsAuthenticated { get; set; }

		#endregion Properties
	}
}
