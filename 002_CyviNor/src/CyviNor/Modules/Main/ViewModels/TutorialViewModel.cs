/*
 * Runs the tutorial overlay as a small state machine: an intro panel offering begin or skip, then
 * slides stepped through in enum order, then a continue action that closes it. It talks to the
 * main view model only through aggregator events. It publishes ShowTutorialEvent(false) to close
 * the overlay and SelectedModuleEvent to switch the screen behind the slides, and it listens for
 * TutorialSetFirstSlideEvent to restart at Home. Closing by skip or continue writes
 * ShowStartupTutorial = false and saves the settings, so the constructor shows slides instead of
 * the intro on the next start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using CyviNor.Enums;
using CyviNor.Common.Extensions;
using CyviNor.Events;
using CyviNor.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using UILib.Utils;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace CyviNor.Modules.Main.ViewModels
{
    public class TutorialViewModel : BindableBase
    {
        private IEventAggregator _aggregator;
        private AppSettingsManager _appSettings;
        private DelegateCommand _beginTutorialCommand;
        private DelegateCommand _skipCommand;
        private DelegateCommand _nextCommand;
        private DelegateCommand _continueCommand;
        private TutorialSlides _currentSlide;
        private List<TutorialSlides> _slides;
        private bool _isVisibleBeginTutorial;
        private bool _isVisibleSlides;
        private SubscriptionToken _setFirstSlideToken;
        private bool _isBeginTutorialPressed;
        private ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TutorialViewModel(IEventAggregator aggregator, AppSettingsManager appSettings, ILoggerProvider loggerProvider)
        {
            // The list is set before the design-mode check, so it is never null; in the designer
            // it stays empty.
            _slides = new List<TutorialSlides>();

            if (UIHelper.IsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }

            _logger = loggerProvider.CreateLogger(nameof(TutorialViewModel));

            // Enum.GetValues returns values sorted by their underlying numbers, so slide order
            // follows the enum's numeric order, not its declaration text.
            _slides = Enum.GetValues(typeof(TutorialSlides)).Cast<TutorialSlides>().ToList();
            _aggregator = aggregator;
            _appSettings = appSettings;

            // These two flags are always opposites here: with the startup flag set the intro panel
            // shows first, otherwise the slides show directly.
            IsVisibleBeginTutorial = _appSettings.Settings.User.ShowStartupTutorial;
            IsVisibleSlides = !_appSettings.Settings.User.ShowStartupTutorial;

            // The UI thread and a strong reference are used, matching the main view model's
            // subscriptions.
            _setFirstSlideToken = _aggregator?.GetEvent<TutorialSetFirstSlideEvent>().Subscribe(SetFirstSlideEventHandler, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Currently selected tutorial slide
        /// </summary>
        public TutorialSlides CurrentSlide
        {
            get => _currentSlide;
            set => SetProperty(ref _currentSlide, value);
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public DelegateCommand BeginTutorialCommand => _beginTutorialCommand ?? (_beginTutorialCommand = new DelegateCommand(BeginTutorialExecute));

        public DelegateCommand SkipTutorialCommand => _skipCommand ?? (_skipCommand = new DelegateCommand(SkipTutorialExecute));

        public DelegateCommand NextCommand => _nextCommand ?? (_nextCommand = new DelegateCommand(NextExecute));

        public DelegateCommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ContinueExecute));

        public bool IsVisibleBeginTutorial
        {
            get => _isVisibleBeginTutorial;
            set => SetProperty(ref _isVisibleBeginTutorial, value);
        }

        public bool IsVisibleSlides
        {
            get => _isVisibleSlides;
            set => SetProperty(ref _isVisibleSlides, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFirstSlideEventHandler()
        {
            CurrentSlide = TutorialSlides.Home;
        }

        private void BeginTutorialExecute()
        {
            IsVisibleBeginTutorial = false;
            IsVisibleSlides = true;
            CurrentSlide = TutorialSlides.Home;
            // This flag is remembered so ContinueExecute returns to Home rather than Information.
            _isBeginTutorialPressed = true;
        }

        private void SkipTutorialExecute()
        {
            _aggregator.GetEvent<ShowTutorialEvent>().Publish(false);
            _appSettings.Settings.User.ShowStartupTutorial = false;
            _appSettings.Save(false);

            // After a skip, the slides panel replaces the intro, so reopening the tutorial later
            // goes straight to the slides.
            IsVisibleBeginTutorial = false;
            IsVisibleSlides = true;

            Analytics.TrackEvent("Tutorial Skipped.");
        }

        private void NextExecute()
        {
            // The slide advances by position. IndexOf gives -1 for a value missing from the list,
            // which leads to index 0, the first slide. Past the last slide, ElementAtOrDefault
            // yields default(TutorialSlides), the enum's zero value. For example, a current slide
            // at index 2 moves to the one at index 3.
            CurrentSlide = _slides.ElementAtOrDefault(_slides.IndexOf(CurrentSlide) + 1);
            // Reaching the Location slide switches the main screen to Servers, so the slide
            // appears over the server list.
            if(CurrentSlide == TutorialSlides.Location)
            {
                _aggregator?.GetEvent<SelectedModuleEvent>().Publish(ScreenType.Servers);
            }
        }

        private void ContinueExecute()
        {
            _aggregator.GetEvent<ShowTutorialEvent>().Publish(false);
            _appSettings.Settings.User.ShowStartupTutorial = false;
            _appSettings.Save(false);

            _logger.LogInformation($"TutorialSlides closed");

            Analytics.TrackEvent("Tutorial Finished.");

            // A tutorial started with Begin ends on Home and the flag is cleared for the next run;
            // any other close ends on Information.
            if (_isBeginTutorialPressed)
            {
                _aggregator?.GetEvent<SelectedModuleEvent>().Publish(ScreenType.Home);
                _isBeginTutorialPressed = false;
            }
            else
            {
                _aggregator?.GetEvent<SelectedModuleEvent>().Publish(ScreenType.Information);
            }
        }
    }
}
