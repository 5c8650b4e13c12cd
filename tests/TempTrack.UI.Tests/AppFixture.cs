using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Microsoft.Playwright;

namespace TempTrack.UI.Tests;

/// <summary>
/// Starts the backend stand-in and the UI's dev server as the README's start does (both built by
/// `dotnet test` of the solution), and Debian's Chromium through Playwright.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    public const string UiUrl = "http://localhost:5100";
    public const string ApiUrl = "http://localhost:5180";
    /// <summary>
    /// SignIn defaults to these, so they must match a confirmed account the backend holds.
    /// </summary>
    public const string AdminEmail = "admin@temptrack.local";
    public const string AdminPassword = "admin123";

    private readonly List<Process> _processes = [];
    /// <summary>
    /// Filled from output events on other threads while tests read it, hence a concurrent queue.
    /// </summary>
    private readonly ConcurrentQueue<string> _apiLog = new();
    private IPlaywright? _playwright;

    public IBrowser Browser { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var root = AppContext.BaseDirectory;
        // Climbs from the test binaries' folder to the one holding TempTrack.slnx; if none does,
        // GetDirectoryName gives null at the root and Path.Combine throws.
        while (!File.Exists(Path.Combine(root, "TempTrack.slnx")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        // The UI's output is still read, so its pipes cannot fill and stall it, but it goes into a
        // queue nobody reads.
        Start(root, "stubs/TempTrack.Api", _apiLog);
        Start(root, "src/TempTrack.UI", new ConcurrentQueue<string>());
        // Any HTTP answer counts, so the refusal that roles gives without a sign-in is enough to
        // show the backend is up.
        await WaitFor($"{ApiUrl}/roles");
        await WaitFor(UiUrl);

        _playwright = await Playwright.CreateAsync();
        Browser = await _playwright.Chromium.LaunchAsync(new()
        {
            ExecutablePath = "/usr/bin/chromium",
            Args = ["--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking",
                "--disable-component-update", "--disable-sync"],
        });
    }

    private void Start(string root, string project, ConcurrentQueue<string> output)
    {
        // `--no-build` runs the last build, so the projects must be built before the tests start.
        var process = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet", $"run --no-build --project {project}")
            {
                WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true,
            },
        };
        process.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        _processes.Add(process);
    }

    private static async Task WaitFor(string url)
    {
        using var http = new HttpClient();
        // About a minute in all; only a failed connection is retried, and any status code ends the
        // wait.
        for (var i = 0; i < 120; i++)
        {
            try
            {
                await http.GetAsync(url);
                return;
            }
            catch (HttpRequestException)
            {
                await Task.Delay(500);
            }
        }

        throw new TimeoutException($"{url} did not start");
    }

    /// <summary>
    /// The link in the last mail of that kind ("confirm" or "reset") to that address; the backend
    /// writes its mail to the log.
    /// </summary>
    public async Task<string> MailedLink(string email, string kind)
    {
        // Polls for about five seconds; the newest matching line wins, and the address is matched
        // with its case as written.
        for (var i = 0; i < 50; i++)
        {
            var mail = _apiLog.LastOrDefault(line => line.Contains($"Mail to {email}: {kind}"));
            if (mail != null)
            {
                return Regex.Match(mail, @"http\S+").Value;
            }

            await Task.Delay(100);
        }

        throw new Xunit.Sdk.XunitException($"no mail to {email} in the log");
    }

    public async Task<bool> Logged(string text)
    {
        // The same wait as MailedLink's, but it gives false instead of throwing.
        for (var i = 0; i < 50 && !_apiLog.Any(line => line.Contains(text)); i++)
        {
            await Task.Delay(100);
        }

        return _apiLog.Any(line => line.Contains(text));
    }

    /// <summary>
    /// A reading through the route that stands in for the LoRaWAN network server.
    /// </summary>
    public static async Task Uplink(string devEUI, decimal temperature, decimal humidity, int rssi = -80, decimal snr = 8,
        DateTimeOffset? timestamp = null)
    {
        using var http = new HttpClient();
        var response = await http.PostAsJsonAsync($"{ApiUrl}/uplink", new { devEUI, temperature, humidity, rssi, snr, timestamp });
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// An HTTP client of the backend signed in as the given user, for setting up data.
    /// </summary>
    public static async Task<HttpClient> ApiAs(string email, string password)
    {
        // The cookie container keeps the sign-in for later calls; the trailing slash lets relative
        // paths such as devices/{id} append. The caller disposes the client.
        var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(ApiUrl + "/") };
        (await http.PostAsJsonAsync("login?useCookies=true", new { username = email, password })).EnsureSuccessStatusCode();
        return http;
    }

    /// <summary>
    /// Registers a user through the backend and follows the confirmation link from its log.
    /// </summary>
    public async Task CreateUser(string email, string password)
    {
        // Test and User give the TU initials that Menu_links_follow_the_roles expects.
        using var http = new HttpClient();
        (await http.PostAsJsonAsync($"{ApiUrl}/account/register",
            new { email, password, confirmedPassword = password, firstName = "Test", lastName = "User" })).EnsureSuccessStatusCode();
        await http.GetAsync(await MailedLink(email, "confirm"));
    }

    public async Task<IPage> NewPage(string? locale = null)
    {
        // A context per page keeps sign-in cookies apart between tests; Download needs downloads
        // accepted.
        var context = await Browser.NewContextAsync(new()
        {
            ViewportSize = new() { Width = 1280, Height = 900 }, AcceptDownloads = true, Locale = locale
        });
        return await context.NewPageAsync();
    }

    public async Task<IPage> SignIn(string email = AdminEmail, string password = AdminPassword, string? locale = null)
    {
        var page = await NewPage(locale);
        await page.GotoAsync($"{UiUrl}/account/login");
        await page.FillAsync("input[type=email]", email);
        await page.FillAsync("input[type=password]", password);
        await page.ClickAsync("fluent-button:has-text('Prijavi se')");
        await page.WaitForURLAsync($"{UiUrl}/");
        return page;
    }

    public async Task DisposeAsync()
    {
        if (Browser != null)
        {
            await Browser.CloseAsync();
        }

        _playwright?.Dispose();
        foreach (var process in _processes)
        {
            // dotnet run starts the app as a child process, so the whole tree is killed to stop
            // the servers.
            process.Kill(entireProcessTree: true);
            await process.WaitForExitAsync();
        }
    }
}

/// <summary>
/// Classes marked [Collection("app")] share one AppFixture, and their tests run one at a time.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>;
