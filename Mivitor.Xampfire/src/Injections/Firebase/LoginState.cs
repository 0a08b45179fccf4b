/*
 * Signed-in or signed-out state of the current user.
 */
namespace Mivitor.Xampfire.Injections.Firebase
{
    public enum LoginState
    {
        LoggedIn,
        LoggedOut
    }
}
