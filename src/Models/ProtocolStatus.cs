/*
 * Four protocol status values, implicitly numbered from 0 for Prototype to 3 for Other.
 */
namespace RackLog.Models
{
    public enum ProtocolStatus
    {
        Prototype,
        ChangeLoop,
        SeriesAcceptance,
        Other
    }
}
