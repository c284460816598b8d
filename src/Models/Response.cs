/*
 * Three answer values; with no explicit numbers, Yes is 0, No is 1 and WithRestrictions is 2.
 */
namespace RackLog.Models
{
    public enum Response
    {
        Yes,
        No,
        WithRestrictions
    }
}
