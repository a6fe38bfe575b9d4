/*
 * Announces status text to screen readers. RaiseStatusTextUpdateForNarrator publishes a
 * NarratorEvent, and the handlers that the InitNarrator overloads subscribe write the text into a
 * TextBlock and raise LiveRegionChanged. Publishing does nothing until an overload has subscribed,
 * and every subscription handles each text.
 */
using Prism.Events;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CyviNor.Events;

namespace CyviNor.ViewModels.Services
{
    public class NarratorService
    {
        private readonly IEventAggregator _eventAggregator;

        public NarratorService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void RaiseStatusTextUpdateForNarrator(string text)
        {
            _eventAggregator?.GetEvent<NarratorEvent>().Publish(text);
        }

        /// <summary>
        /// Init Narrator.
        /// Used when don't have window reference yet.
        /// </summary>
        public void InitNarrator(Panel parentLayout)
        {
            // The 1x1 unfocusable block stays almost invisible and out of the tab order but
            // remains in the automation tree.
            var narratorTextBlock = new TextBlock
            {
                Width = 1,
                Height = 1,
                Focusable = false
            };

            AutomationProperties.SetLiveSetting(narratorTextBlock, AutomationLiveSetting.Assertive);
            parentLayout.Children.Add(narratorTextBlock);

            // ThreadOption.UIThread lets callers publish from any thread, and passing true keeps
            // the handler strongly referenced.
            _eventAggregator?.GetEvent<NarratorEvent>().Subscribe(narratorText =>
            {
                narratorTextBlock.Text = narratorText;

                var peer = UIElementAutomationPeer.FromElement(narratorTextBlock);

                peer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Init Narrator.
        /// Used to handle narrating window title.
        /// </summary>
        public void InitNarrator(Window window, TextBlock narratorTextBlock)
        {
            _eventAggregator?.GetEvent<NarratorEvent>().Subscribe(narratorText =>
                {
                    narratorTextBlock.Text = narratorText;

                    // This overload raises the event on the window's peer instead of the text
                    // block's.
                    var peer = UIElementAutomationPeer.FromElement(window);

                    peer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                }, ThreadOption.UIThread, true);
        }
    }
}
