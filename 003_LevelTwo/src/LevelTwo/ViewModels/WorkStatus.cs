/*
 * Lists three named work states: WAIT, WORK and START.
 */
namespace LevelTwo.ViewModels
{
    public enum WorkStatus
    {
        WAIT,
        WORK,
        START
    }
}
