namespace Jalvivex.ClientTerminal.Part.UserListForm
{
    /// <summary>
    /// What the user list window's settings backend and frontend share besides the display settings,
    /// whose type differs on each side; nothing yet.
    /// </summary>
    public interface IUserListFormSettings
    {
    }

    /// <summary>
    /// The user list window's presenter, as its view sees it; the view calls nothing back yet.
    /// </summary>
    public interface IUserListObserver
    {
    }

    /// <summary>
    /// UI side of the window view model's context resolution; nothing is queued there yet.
    /// </summary>
    public interface IUSerListFormModelUI
    {
    }

    /// <summary>
    /// Background side of the window view model's context resolution; nothing is queued there yet.
    /// </summary>
    public interface IUSerListFormModelBackground
    {
    }
}
