/*
 * Categories passed to debug log calls to tag their source area.
 */
namespace CoteriesAccess
{
    public enum LogCategory { ScreenReader, Input, State, Handler, Game }
}
