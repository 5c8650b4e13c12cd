using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Authorization;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Security;

/// <summary>
/// The app's authentication state and account manager in one: the backend signs in with a cookie,
/// and the state is the user that the backend reports for that cookie.
/// </summary>
internal class CookieAuthenticationStateProvider : AuthenticationStateProvider, IAccountManager
{
    /// <summary>
    /// It has no authentication type, so IsAuthenticated is false. One shared instance serves every
    /// signed-out state.
    /// </summary>
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));
    private readonly ApiClient _apiClient;

    public CookieAuthenticationStateProvider(ApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Each call asks the backend anew. Any exception from the lookup counts as signed out.
    /// </summary>
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        try
        {
            var user = await _apiClient.GetUserInfo();
            var claims = new List<Claim>
            {
                new(ClaimTypes.Name, user.Email),
                new(ClaimTypes.GivenName, user.FirstName),
                new(ClaimTypes.Surname, user.LastName),
            };
            // Roles go under ClaimTypes.Role, the identity's default role claim type, so role
            // checks find them.
            claims.AddRange(user.Roles.Select(role => new Claim(ClaimTypes.Role, role)));

            // The non-empty authentication type is what makes IsAuthenticated true.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "Cookies")));
        }
        catch
        {
            return Anonymous;
        }
    }

    public async Task<AccountResult> LoginAsync(string email, string password)
    {
        await _apiClient.Login(email, password);

        // Success is judged by whether the backend now reports a user, not by the login call
        // itself.
        var state = await GetAuthenticationStateAsync();
        NotifyAuthenticationStateChanged(Task.FromResult(state));

        return state.User.Identity?.IsAuthenticated == true
            ? new AccountResult { Succeeded = true }
            : new AccountResult { ErrorList = ["Pogrešan email ili lozinka."] };
    }

    public async Task LogoutAsync()
    {
        await _apiClient.Logout();
        // This runs only when Logout completes, and it announces the signed-out state without
        // asking the backend again.
        NotifyAuthenticationStateChanged(Task.FromResult(Anonymous));
    }

    public async Task<AccountResult> RegisterAsync(RegistrationModel model) =>
        await ToResult(await _apiClient.RegisterAccount(model));

    public async Task<AccountResult> ResetPasswordAsync(string email) =>
        await ToResult(await _apiClient.ResetPassword(email));

    public async Task<AccountResult> ResetPasswordAsync(string email, string resetCode, string newPassword) =>
        await ToResult(await _apiClient.ResetPassword(email, resetCode, newPassword));

    /// <summary>
    /// A failure carries the messages of the backend's validation problem, or its status when it
    /// sent none.
    /// </summary>
    private static async Task<AccountResult> ToResult(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
        {
            return new AccountResult { Succeeded = true };
        }

        var errors = new List<string>();
        try
        {
            // An empty or non-JSON body throws JsonException, which leaves errors empty. For
            // example, errors {"Email":["a","b"],"Password":["c"]} gives a, b, c in that order.
            var problem = await response.Content.ReadFromJsonAsync<JsonElement>();
            if (problem.TryGetProperty("errors", out var fields) && fields.ValueKind == JsonValueKind.Object)
            {
                errors.AddRange(fields.EnumerateObject()
                    .SelectMany(field => field.Value.EnumerateArray())
                    .Select(message => message.GetString()!));
            }
        }
        catch (JsonException)
        {
        }

        if (errors.Count == 0)
        {
            errors.Add($"Zahtev nije uspeo ({(int)response.StatusCode}).");
        }

        return new AccountResult { ErrorList = [.. errors] };
    }
}
