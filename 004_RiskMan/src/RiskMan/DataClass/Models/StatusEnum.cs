/*
 * Two states; WAIT has value zero, so it is the default.
 */
namespace RiskMan.DataClass.Models
{
    public enum StatusEnum
    {
        WAIT,
        WORK
    }
}
