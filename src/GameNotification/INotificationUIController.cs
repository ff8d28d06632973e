namespace GameNotification
{
    /// <summary>
    /// Keeps the views that are shown.
    /// </summary>
    public interface INotificationUIController
    {
        void Add(INotificationView view);
        void Remove(INotificationView view);
    }
}
