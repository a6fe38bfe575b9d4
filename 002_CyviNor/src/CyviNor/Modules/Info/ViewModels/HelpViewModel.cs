/*
 * Backs the help page with two commands: one opens the support center web page, the other
 * publishes ShowTutorialEvent with true through the event aggregator, and each records an
 * analytics event.
 */
using CyviNor.Events;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using UILib.Utils;

namespace CyviNor.Modules.Info.ViewModels
{
    public class HelpViewModel : BindableBase
    {
        /// <summary>
        /// Static, so every instance shares one lazily created support command.
        /// </summary>
        private static DelegateCommand _supportCenterCommand;
        private DelegateCommand _startTutorialCommand;
        private IEventAggregator _aggregator;

        public HelpViewModel(IEventAggregator aggregator)
        {
            _aggregator = aggregator;
        }

        public static DelegateCommand SupportCenterCommand => _supportCenterCommand ?? (_supportCenterCommand = new DelegateCommand(() =>
        {
            // The analytics event is sent only if launching the URL did not throw; failures are
            // swallowed without logging.
            try
            {
                ProcessUtils.LaunchUrl(Properties.Strings.SupportCenterURL);
                Analytics.TrackEvent("TRACK_SUPPORT_CENTER_CLICKED");
            }
            catch
            {
            }
        }));

        public DelegateCommand StartTutorialCommand => _startTutorialCommand ?? (_startTutorialCommand = new DelegateCommand(StartTutorial));

        public void StartTutorial()
        {
            _aggregator.GetEvent<ShowTutorialEvent>().Publish(true);
            Analytics.TrackEvent("TRACK_TUTORIAL_CLICKED");
        }
    }
}
