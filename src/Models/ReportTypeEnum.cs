/*
 * Four report type values, implicitly numbered from 0 for Prototyp to 3 for Umbau.
 */
namespace RackLog.Models
{
    public enum ReportTypeEnum
    {
        Prototyp,
        Vorserie,
        Serie,
        Umbau
    }
}
