/*
 * Gives a window an automation peer that reports the string passed at construction as its
 * localized control type.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace CyviNor.Common.Utils;

public class CustomWindowAutomationPeer : WindowAutomationPeer
{
    private readonly string _controlType;

    public CustomWindowAutomationPeer(Window owner, string controlTypeName = "")
        : base(owner) => _controlType = controlTypeName;

    protected override string GetLocalizedControlTypeCore() => _controlType;
}
