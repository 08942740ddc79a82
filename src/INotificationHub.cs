/*
 * Declares the hub contract: it counts connected pipe handlers, raises an event when one connects,
 * and sends a notification either without a target or to one optional pipe context.
 */
using System;
using System.Threading.Tasks;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Ipc;

namespace Unity.Licensing.Client.Services.Notification
{
    public interface INotificationHub
    {
        delegate void ClientConnectedEventHandler(IPipeContext sender, EventArgs e);

        event ClientConnectedEventHandler? ClientConnected;

        int ClientCount { get; }

        void ConnectClient(object sender, IPipeHandler pipeHandler);

        void DisconnectClient(object sender, IPipeHandler pipeHandler);

        /// <summary>
        /// The constraint lets only subclasses of Notification be sent.
        /// </summary>
        Task SendNotification<TNotification>(TNotification notification, IPipeContext? optionalTargetPipe = null) where TNotification : Ipc.Notifications.Notification;
    }
}
