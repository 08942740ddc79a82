/*
 * Runs a console demo of the notification hub, built with a debug-level console logger and a null
 * second argument, with a handler that prints each connected pipe's name. One notification is sent
 * before any pipe connects. Two pipes then connect, a broadcast and a send aimed at the second
 * follow, the first pipe disconnects, and a last broadcast goes out.
 */
#:project ../src/Security.csproj
#:package Microsoft.Extensions.Logging.Console@10.0.15
#:property PublishAot=false
using Microsoft.Extensions.Logging;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Client.Services.Notification;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Notifications;

using var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Debug));
using var hub = new NotificationHub(loggerFactory.CreateLogger<NotificationHub>(), null!);
hub.ClientConnected += (pipe, e) => Console.WriteLine($"Connected: {pipe}");
await hub.SendNotification(new Seat("skipped"));
var first = new Pipe("first");
var second = new Pipe("second");
hub.ConnectClient(hub, first);
hub.ConnectClient(hub, second);
// When a command-line argument is given, the first one replaces the default text.
await hub.SendNotification(new Seat(args.Length > 0 ? args[0] : "seat assigned"));
await hub.SendNotification(new Seat("targeted"), second);
hub.DisconnectClient(hub, first);
await hub.SendNotification(new Seat("last"));

sealed class Seat(string text) : Notification
{
    public string Text => text;
}

/// <summary>
/// Serves as its own context, so the object given to ClientConnected and used as a send target is
/// this pipe, and ToString prints its name.
/// </summary>
sealed class Pipe(string name) : IPipeHandler, IPipeContext
{
    public IPipeContext PipeContext => this;

    public override string ToString() => name;

    public Task SendMessageAsync(string message) => Console.Out.WriteLineAsync($"{name} got {message}");
}
