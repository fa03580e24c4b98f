/*
 * Values start at 1, so default(ActionStateType), which is 0, matches no named member.
 */
namespace MelreVio.App.Core.StateCollection
{
    public enum ActionStateType
    {
        Error = 1,
        Warning = 2,
        Notification = 3
    }
}
