/*
 * Tests the hub with xUnit, using in-memory clients that record each message they are sent. The
 * first test expects a send without a target to reach every connected client, a targeted send to
 * reach only its target, the connect event to fire in connection order, and nothing to arrive
 * after disconnection. The second expects a throwing client to be reported and the hub to keep
 * working.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Unity.Licensing.Client.Analytics;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Ipc;
using Xunit;

namespace Unity.Licensing.Client.Services.Notification
{
    public class NotificationHubTests
    {
        private sealed class Seat : Ipc.Notifications.Notification
        {
            public string Text { get; set; }
        }

        private sealed class Client : IPipeHandler, IPipeContext
        {
            /// <summary>
            /// The message is recorded before any throw, so failed attempts are counted too.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public bool Fails;

            public IPipeContext PipeContext => this;

            public Task SendMessageAsync(string message)
            {
                Messages.Add(message);
                // The throw expression throws from the method itself, before any Task is returned.
                return Fails ? throw new InvalidOperationException("pipe broken") : Task.CompletedTask;
            }
        }

        /// <summary>
        /// The null logger writes nothing.
        /// </summary>
        private static NotificationHub NewHub() => new NotificationHub(NullLogger<NotificationHub>.Instance, null);

        [Fact]
        public async Task SendsToEveryConnectedClientOrTarget()
        {
            using var hub = NewHub();
            var connected = new List<IPipeContext>();
            hub.ClientConnected += (pipe, e) => connected.Add(pipe);
            var a = new Client();
            var b = new Client();
            hub.ConnectClient(this, a);
            hub.ConnectClient(this, b);

            await hub.SendNotification(new Seat { Text = "all" });
            await hub.SendNotification(new Seat(), b);
            hub.DisconnectClient(this, a);
            hub.DisconnectClient(this, b);
            await hub.SendNotification(new Seat());

            Assert.Equal(new IPipeContext[] { a, b }, connected);
            Assert.Equal(new[] { "{\"Text\":\"all\"}" }, a.Messages);
            // b gets the untargeted send and the targeted one, and the send after both disconnect
            // adds nothing, so it holds 2.
            Assert.Equal(2, b.Messages.Count);
        }

        [Fact]
        public async Task FailedSendIsReportedAndNextSendWorks()
        {
            using var hub = NewHub();
            var a = new Client { Fails = true };
            hub.ConnectClient(this, a);

            await hub.SendNotification(new Seat());
            a.Fails = false;
            // The timeout makes a hub that hangs after a failure fail the test instead of blocking
            // it.
            await hub.SendNotification(new Seat()).WaitAsync(TimeSpan.FromSeconds(5));

            // IpcErrors is static and shared, so this checks only that the entry is present, not
            // that it is the only one.
            Assert.Contains("Send notification error: pipe broken", LicensingClientAnalytics.IpcErrors);
            Assert.Equal(2, a.Messages.Count);
        }
    }
}
