/*
 * Declares an empty abstract base class that every sendable notification must derive from.
 */
namespace Unity.Licensing.Ipc.Notifications
{
    public abstract class Notification
    {
    }
}
