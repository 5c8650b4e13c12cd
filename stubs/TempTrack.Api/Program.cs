// Stand-in for the TempTrack backend server, which is not in this repository: the routes that the
// UI's ApiClient calls, a SignalR hub, and an uplink route standing in for the LoRaWAN network
// server. Data is held in memory; mail and downlinks are written to the log.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.SignalR;
using TempTrack.Api;
using TempTrack.ApiContracts.DTOs;

var builder = WebApplication.CreateBuilder(args);
var uiUrl = builder.Configuration["UiUrl"]!.TrimEnd('/');

builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins(uiUrl).AllowAnyHeader().AllowAnyMethod().AllowCredentials()));
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie(o =>
{
    // The UI calls with fetch: a missing or refused sign-in is a status, never a redirect.
    o.Events.OnRedirectToLogin = context => { context.Response.StatusCode = 401; return Task.CompletedTask; };
    o.Events.OnRedirectToAccessDenied = context => { context.Response.StatusCode = 403; return Task.CompletedTask; };
});
builder.Services.AddAuthorization();
builder.Services.AddSignalR();
builder.Services.AddSingleton<Store>();

var app = builder.Build();
var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("TempTrack");
var store = app.Services.GetRequiredService<Store>();
var deviceModels = builder.Configuration.GetSection("DeviceModels").Get<List<DeviceModel>>() ?? [];
var channels = builder.Configuration.GetSection("AlertChannels").Get<List<AlertChannel>>() ?? [];

var admin = builder.Configuration.GetSection("Admin");
var seeded = new User
{
    Email = admin["Email"]!, FirstName = admin["FirstName"]!, LastName = admin["LastName"]!,
    IsConfirmed = true, Roles = ["Admin", "ResponsibleUser"]
};
seeded.PasswordHash = Store.Hasher.HashPassword(seeded, admin["Password"]!);
store.Users.Add(seeded);

app.UseCors();
app.UseAuthentication();
app.UseAuthorization();

static IResult Problem(string field, string message) =>
    Results.ValidationProblem(new Dictionary<string, string[]> { [field] = [message] });

string NewCode() => Convert.ToHexString(Guid.NewGuid().ToByteArray());

// Account
app.MapPost("login", async (HttpContext http, LoginRequest request) =>
{
    User? user;
    lock (store.Lock)
    {
        user = store.FindUser(request.Username);
        if (user == null || !user.IsConfirmed || string.IsNullOrEmpty(request.Password)
            || Store.Hasher.VerifyHashedPassword(user, user.PasswordHash, request.Password) == PasswordVerificationResult.Failed)
        {
            return Results.Unauthorized();
        }
    }

    var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, user.Id), new(ClaimTypes.Name, user.Email) };
    claims.AddRange(user.Roles.Select(role => new Claim(ClaimTypes.Role, role)));
    await http.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)));
    return Results.Ok();
});

app.MapGet("account/info", (ClaimsPrincipal principal) =>
{
    lock (store.Lock)
    {
        var user = store.Users.FirstOrDefault(u => u.Id == principal.FindFirstValue(ClaimTypes.NameIdentifier));
        return user == null ? Results.Unauthorized() : Results.Ok(user.ToInfo());
    }
}).RequireAuthorization();

app.MapPost("account/signout", async (HttpContext http) =>
{
    await http.SignOutAsync();
    return Results.Ok();
});

app.MapPost("account/register", (HttpRequest http, RegistrationModel model) =>
{
    if (Endpoints.Invalid(new RegistrationModelValidator(), model) is { } invalid)
    {
        return invalid;
    }

    lock (store.Lock)
    {
        if (store.FindUser(model.Email) != null)
        {
            return Problem("Email", $"Email adresa {model.Email} je već registrovana.");
        }

        var user = new User
        {
            Email = model.Email, FirstName = model.FirstName, LastName = model.LastName, ConfirmationCode = NewCode()
        };
        user.PasswordHash = Store.Hasher.HashPassword(user, model.Password);
        store.Users.Add(user);
        log.LogInformation("Mail to {Email}: confirm your account at {Link}", user.Email,
            $"{http.Scheme}://{http.Host}/account/confirm?userId={user.Id}&code={user.ConfirmationCode}");
        return Results.Ok();
    }
});

app.MapGet("account/confirm", (string userId, string code) =>
{
    lock (store.Lock)
    {
        var user = store.Users.FirstOrDefault(u => u.Id == userId && u.ConfirmationCode == code);
        if (user == null)
        {
            return Results.BadRequest();
        }

        user.IsConfirmed = true;
        user.ConfirmationCode = null;
        return Results.Redirect($"{uiUrl}/account/login?reason=confirmed");
    }
});

app.MapPost("forgotPassword", (EmailRequest request) =>
{
    lock (store.Lock)
    {
        if (store.FindUser(request.Email) is { IsConfirmed: true } user)
        {
            user.ResetCode = NewCode();
            log.LogInformation("Mail to {Email}: reset your password at {Link}", user.Email,
                $"{uiUrl}/account/reset-password?Email={Uri.EscapeDataString(user.Email)}&Code={user.ResetCode}");
        }
    }

    // The answer is the same for an unknown address, so it tells nobody which addresses exist.
    return Results.Ok();
});

app.MapPost("resetPassword", (ResetRequest request) =>
{
    lock (store.Lock)
    {
        var user = store.FindUser(request.Email);
        if (user?.ResetCode == null || user.ResetCode != request.ResetCode)
        {
            return Problem("ResetCode", "Kod za promenu lozinke nije ispravan.");
        }

        if (string.IsNullOrEmpty(request.NewPassword) || request.NewPassword.Length < 6)
        {
            return Problem("NewPassword", "Lozinka mora imati najmanje 6 karaktera.");
        }

        user.PasswordHash = Store.Hasher.HashPassword(user, request.NewPassword);
        user.ResetCode = null;
        return Results.Ok();
    }
});

// Users
var admins = app.MapGroup("").RequireAuthorization(p => p.RequireRole("Admin"));
admins.MapGet("users", () => { lock (store.Lock) return store.Users.Select(u => u.ToInfo()).ToList(); });
admins.MapGet("roles", () => new[] { new Role { Name = "Admin" }, new Role { Name = "ResponsibleUser" } });
admins.MapPut("users/{id}", (string id, UserInfo model) =>
{
    lock (store.Lock)
    {
        var user = store.Users.FirstOrDefault(u => u.Id == id);
        if (user == null)
        {
            return Results.NotFound();
        }

        if (string.IsNullOrWhiteSpace(model.FirstName) || string.IsNullOrWhiteSpace(model.LastName))
        {
            return Problem("FirstName", "Unesite ime i prezime.");
        }

        user.FirstName = model.FirstName;
        user.LastName = model.LastName;
        user.Roles = model.Roles.Distinct().ToList();
        return Results.Ok();
    }
});

// Readings: stands in for the LoRaWAN network server's uplink.
app.MapPost("uplink", async (UplinkRequest request, IHubContext<SensorHub> hub) =>
{
    string devEUI;
    lock (store.Lock)
    {
        var device = store.FindDevice(request.DevEUI);
        if (device == null)
        {
            device = new Device { DevEUI = request.DevEUI, Name = request.DevEUI };
            store.Devices.Add(device);
        }

        devEUI = device.DevEUI;
        store.Readings.Add(new Reading(devEUI, request.Timestamp ?? DateTimeOffset.Now, request.Temperature,
            request.Temperature + device.Calibration, request.Humidity, request.Rssi, request.Snr));
    }

    await hub.Clients.All.SendAsync("downlinkReceived", devEUI);
    return Results.Ok();
});

app.MapDevices(store, deviceModels, log);
app.MapAlerts(store, channels, log);
app.MapReports(store);
app.MapHub<SensorHub>("hubs/sensors");

app.Run();

public record LoginRequest(string? Username, string? Password);

public record EmailRequest(string? Email);

public record ResetRequest(string? Email, string? ResetCode, string? NewPassword);

public record UplinkRequest(string DevEUI, decimal Temperature, decimal Humidity, int Rssi, decimal Snr, DateTimeOffset? Timestamp);

public class SensorHub : Hub;
