/*
 * Three protocol responsible values, numbered 0 to 2 in declaration order, with ersteller first.
 */
namespace RackLog.Models
{
    public enum ProtocolResponsible
    {
        ersteller,
        bautielr,
        other
    }
}
