/*
 * Eleven int-backed appbar message codes with implicit numbering, from ABMNEW at 0 to ABMSETSTATE
 * at 10.
 */
namespace UILib.Utils.Interop.Enums
{
    public enum ABMsg : int
    {
        ABMNEW,
        ABMREMOVE,
        ABMQUERYPOS,
        ABMSETPOS,
        ABMGETSTATE,
        ABMGETTASKBARPOS,
        ABMACTIVATE,
        ABMGETAUTOHIDEBAR,
        ABMSETAUTOHIDEBAR,
        ABMWINDOWPOSCHANGED,
        ABMSETSTATE
    }
}
