/*
 * Outcome codes that the stop item and table row checks hand back to callers.
 */
namespace QuavaBex.Models
{
    public enum Sended
    {
        NULL = 0,
        SENDING = 1,
        WAITING = 2,
        CANCEL = 3,
    }
}
