/*
 * A notification view that can be shown and hidden, as kept by INotificationUIController.
 */
namespace GameNotification
{
    public interface INotificationView
    {
        void Show();
        void Hide();
    }
}
