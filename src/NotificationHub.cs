/*
 * Tracks connected notification pipe clients in a set guarded by a one-slot semaphore and
 * broadcasts serialized notifications to them. ConnectClient and DisconnectClient add and remove
 * handlers under the lock, and ConnectClient then raises ClientConnected with the handler's pipe
 * context. SendNotification serializes once, holds the lock while sending to every matching
 * handler in parallel, and logs and reports failures instead of throwing.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity.Licensing.Client.Analytics;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Notifications;
using Unity.Licensing.Server.Shared;

namespace Unity.Licensing.Client.Services.Notification
{
    public sealed class NotificationHub : INotificationHub, IDisposable
    {
        private readonly ILogger<NotificationHub> m_Logger;
        private readonly ISet<IPipeHandler> m_Connections;
        private readonly ISerializer m_Serializer;
        /// <summary>
        /// A count of one makes this a mutex; SendNotification holds it across its awaits, so
        /// ConnectClient and DisconnectClient wait until an in-flight send finishes.
        /// </summary>
        private readonly SemaphoreSlim m_ConnectionsLock;

        public event INotificationHub.ClientConnectedEventHandler? ClientConnected;

        public NotificationHub(ILogger<NotificationHub> logger, ILicensingClientState licensingClientState)
        {
            m_Logger = logger;
            m_Connections = new HashSet<IPipeHandler>();
            m_Serializer = new JsonSerializer();
            m_ConnectionsLock = new SemaphoreSlim(1);
        }

        public int ClientCount => m_Connections.Count;

        public void ConnectClient(object sender, IPipeHandler pipeHandler)
        {
            m_ConnectionsLock.Wait();
            m_Connections.Add(pipeHandler);
            m_ConnectionsLock.Release();

            m_Logger.LogDebug("New notification client connected");
            // Raised after the lock is released, so a handler that calls back into ConnectClient
            // or DisconnectClient does not block on the non-reentrant semaphore.
            ClientConnected?.Invoke(pipeHandler.PipeContext, EventArgs.Empty);
        }

        public void DisconnectClient(object sender, IPipeHandler pipeHandler)
        {
            m_ConnectionsLock.Wait();
            m_Connections.Remove(pipeHandler);
            m_ConnectionsLock.Release();

            m_Logger.LogDebug("Notification client disconnected");
        }

        public async Task SendNotification<TNotification>(TNotification notification, IPipeContext? optionalTargetPipe = null) where TNotification : Ipc.Notifications.Notification
        {
            // Checked before taking the lock, so with no clients nothing is serialized or sent.
            if (m_Connections.Count == 0)
            {
                m_Logger.LogDebug("No notification client found. Skipping notification ({Notification})", notification);
                return;
            }
            if (optionalTargetPipe != null)
            {
                m_Logger.LogInformation("Sending notification to specific client: {Notification}", notification);
            }else
            {
                // For example, one connection logs "client" and three log "clients".
                var clientTerm = m_Connections.Count > 1 ? "clients" : "client";
                m_Logger.LogInformation("Sending notification to {m_Connections.Count} " + clientTerm + ": {Notification}", m_Connections.Count, notification);
            }

            try
            {
                await m_ConnectionsLock.WaitAsync();
                var serializedNotification = m_Serializer.Serialize(notification);
                // With no target, every handler receives the message; with a target, only handlers
                // whose PipeContext equals it, possibly none. Sends run concurrently, and WhenAll
                // waits for all of them before rethrowing a failure into the catch below.
                await Task.WhenAll(m_Connections.Where(handler=> optionalTargetPipe==null || optionalTargetPipe.Equals(handler.PipeContext))
                    .Select(handler => handler.SendMessageAsync(serializedNotification))).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                m_Logger.LogError(ex, "An error occurred while sending a notification");
                // The error is logged, reported to analytics and swallowed, so callers never see a
                // send failure.
                LicensingClientAnalytics.SendIpcError("Send notification error: " + ex.Message);
            }
            finally
            {
                m_ConnectionsLock.Release();
            }
        }

        public void Dispose()
        {
            // Only the semaphore is disposed; the stored pipe handlers are left untouched.
            m_ConnectionsLock?.Dispose();
        }
    }
}
