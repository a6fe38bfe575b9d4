/*
 * Expand directions for GridExpanderButton; None is zero and its default.
 */
namespace CyviNor.Enums;

public enum GridExpanderDirection
{
    None,
    Right,
    Left
}
