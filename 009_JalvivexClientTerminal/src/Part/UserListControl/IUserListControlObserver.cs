namespace Jalvivex.ClientTerminal.Part.UserListControl
{
    /// <summary>
    /// The user list control's presenter, as its view sees it; the view calls nothing back yet.
    /// </summary>
    public interface IUserListControlObserver
    {
    }
}
