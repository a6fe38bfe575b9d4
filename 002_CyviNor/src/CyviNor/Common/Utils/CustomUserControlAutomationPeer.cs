/*
 * Lets a user control report a caller-chosen string as its localized control type to UI Automation
 * clients, in place of the default.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CyviNor.Common.Utils;

public class CustomUserControlAutomationPeer : UserControlAutomationPeer
{
    private readonly string _controlType;

    public CustomUserControlAutomationPeer(UserControl owner, string controlTypeName = "") : base(owner) => _controlType = controlTypeName;
    protected override string GetLocalizedControlTypeCore() => _controlType;
}
