/*
 * Supplies a button automation peer that reports the caller's chosen string, rather than the
 * default, as its localized control type.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CyviNor.Common.Utils;

public class CustomButtonAutomationPeer : ButtonAutomationPeer
{
    private readonly string _controlType;

    public CustomButtonAutomationPeer(Button owner, string controlTypeName = "")
        : base(owner) => _controlType = controlTypeName;

    protected override string GetLocalizedControlTypeCore() => _controlType;
}
