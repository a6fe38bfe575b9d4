/*
 * Edge values where NONE is -1, so implicit numbering gives ABELEFT 0 through ABEBOTTOM 3.
 */
namespace UILib.Utils.Interop.Enums
{
    public enum ABEdge : int
    {
        NONE = -1,
        ABELEFT,
        ABETOP,
        ABERIGHT,
        ABEBOTTOM
    }
}
