using Server;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalsaVo.Tests
{
    /// <summary>
    /// One run of the app as a user has it: a fresh land office server stand-in on a free
    /// loopback port, and a fresh phone stand-in started against it. What the phone's browser
    /// and mail composer print is kept in Printed.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        readonly WebApplication server;
        readonly SynchronizationContext previous = SynchronizationContext.Current;
        readonly TextWriter console = Console.Out;
        readonly StringWriter printed = new StringWriter();
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public Phone.Phone Phone { get; } = new Phone.Phone();
        public string Screen { get; private set; }
        public string Printed => printed.ToString();

        public AppSession(string platform = "Android", string clock = "2026-12-14T10:00:00", string appVersion = "1.0.2", bool serverUp = true, string deviceCulture = null)
        {
            if (deviceCulture != null) CultureInfo.CurrentCulture = new CultureInfo(deviceCulture);
            server = LandOffice.Create("http://127.0.0.1:0", () => DateTime.Parse(clock, CultureInfo.InvariantCulture));
            server.StartAsync().GetAwaiter().GetResult();
            var address = serverUp ? server.Urls.First() : "http://127.0.0.1:1";
            Environment.SetEnvironmentVariable("DALSAVO_SERVER", address);
            Environment.SetEnvironmentVariable("DALSAVO_PAYMENT_SERVER", address);
            Environment.SetEnvironmentVariable("DALSAVO_PLATFORM", platform);
            Environment.SetEnvironmentVariable("DALSAVO_APP_VERSION", appVersion);
            Console.SetOut(printed);
            Phone.Start();
            Screen = Phone.Screen();
        }

        public string Run(string command) => Screen = Phone.Run(command);

        /// <summary>
        /// Runs each command in turn and gives the last screen.
        /// </summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands) Run(command);
            return Screen;
        }

        public string Login(string email, string password) =>
            Run("tab Profile", "tap Login", "type 1 " + email, "type 2 " + password, "tap Login");

        public void Dispose()
        {
            Phone.Stop();
            Console.SetOut(console);
            CultureInfo.CurrentCulture = culture;
            SynchronizationContext.SetSynchronizationContext(previous);
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
