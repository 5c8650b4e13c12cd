/*
 * Checks the form validators and the cookie authentication state provider. Each validator test
 * turns the validation errors into "Property: message" strings and compares the whole list, so the
 * order in which rules fire is also checked. Each provider test builds its own provider over
 * ApiClient and an HttpClient whose handler returns the response the test's delegate picks. No
 * request leaves the process, and no state is shared between tests.
 */
using System.Net;
using System.Net.Http.Json;
using FluentValidation;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Helpers;
using TempTrack.UI.Security;
using TempTrack.UI.Services;

namespace TempTrack.UI.Tests;

/// <summary>
/// The rules that the jobs rest on: the form validators, and how the account manager builds the
/// user and its results.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// Keeps the order the validator reports errors in, so a rule that moves or fires twice makes
    /// the equality asserts fail.
    /// </summary>
    private static string[] Messages<T>(IValidator<T> validator, T model) =>
        validator.Validate(model).Errors.Select(e => $"{e.PropertyName}: {e.ErrorMessage}").ToArray();

    [Fact]
    public void Login_and_forgotten_password_need_a_valid_email()
    {
        // An empty LoginModel must yield exactly two messages. An empty email produces only the
        // required-email message, not the format message as well.
        Assert.Equal(["Email: Unesite email adresu.", "Password: Unesite lozinku."], Messages(new LoginModelValidator(), new LoginModel()));
        Assert.Equal(["Email: Email adresa nije ispravna."],
            Messages(new ForgottenPasswordModelValidator(), new ForgottenPasswordModel { Email = "not-an-address" }));
        Assert.Empty(Messages(new LoginModelValidator(), new LoginModel { Email = "a@b.rs", Password = "x" }));
    }

    [Fact]
    public void Registration_needs_six_characters_an_equal_confirmation_and_names()
    {
        // "12345" is one character short of six and "12346" differs from it, while both names are
        // unset, so four messages are expected. The valid email adds none.
        var model = new RegistrationModel { Email = "a@b.rs", Password = "12345", ConfirmedPassword = "12346" };
        Assert.Equal([
            "Password: Lozinka mora imati najmanje 6 karaktera.",
            "ConfirmedPassword: Lozinke se ne poklapaju.",
            "FirstName: Unesite ime.",
            "LastName: Unesite prezime."
        ], Messages(new RegistrationModelValidator(), model));

        model = new RegistrationModel { Email = "a@b.rs", Password = "123456", ConfirmedPassword = "123456", FirstName = "A", LastName = "B" };
        Assert.Empty(Messages(new RegistrationModelValidator(), model));
    }

    [Fact]
    public void Reset_password_needs_six_characters_and_an_equal_confirmation()
    {
        Assert.Equal(["NewPassword: Lozinka mora imati najmanje 6 karaktera.", "ConfirmedPassword: Lozinke se ne poklapaju."],
            Messages(new ResetPasswordModelValidator(), new ResetPasswordModel { NewPassword = "abc", ConfirmedPassword = "abd" }));
        Assert.Empty(Messages(new ResetPasswordModelValidator(), new ResetPasswordModel { NewPassword = "abcdef", ConfirmedPassword = "abcdef" }));
    }

    [Fact]
    public void A_device_needs_a_name_and_an_alert_a_device_and_a_channel()
    {
        // DevEUI is set but Name is not, so the name rule is the only one expected to fire.
        Assert.Equal(["Name: Unesite naziv uređaja."], Messages(new DeviceEditModelValidator(), new DeviceEditModel { DevEUI = "X" }));
        Assert.Equal(["Devices: Izaberite bar jedan senzor.", "Implementation: Izaberite kanal obaveštavanja."],
            Messages(new AlertValidator(), new Alert()));
        Assert.Empty(Messages(new AlertValidator(), new Alert { Devices = ["X"], Implementation = "Email" }));
    }

    /// <summary>
    /// The provider as Program joins it: over ApiClient, on an HttpClient whose answers the test
    /// gives.
    /// </summary>
    private static CookieAuthenticationStateProvider Provider(Func<HttpRequestMessage, HttpResponseMessage> answer) =>
        new(new ApiClient(new HttpClient(new Answering(answer)) { BaseAddress = new Uri("http://api.test/") }));

    [Fact]
    public async Task The_signed_in_user_has_email_name_and_one_role_claim_per_role()
    {
        // Only /account/info gets a user body; every other path gets a bare 200, so the later
        // login call also succeeds. The path is the absolute path under the base address.
        var provider = Provider(request => request.RequestUri!.AbsolutePath == "/account/info"
            ? Json(new UserInfo { Email = "ana@b.rs", FirstName = "Ana", LastName = "Ilić", Roles = ["Admin", "ResponsibleUser"] })
            : new HttpResponseMessage(HttpStatusCode.OK));

        var user = (await provider.GetAuthenticationStateAsync()).User;

        Assert.True(user.Identity!.IsAuthenticated);
        Assert.Equal("ana@b.rs", user.Identity.Name);
        // "AI" is expected from the first letters of "Ana" and "Ilić".
        Assert.Equal("AI", user.Initials());
        Assert.True(user.IsInRole("Admin"));
        Assert.True(user.IsInRole("ResponsibleUser"));
        // The login only needs a success status here, because the response carries no body.
        Assert.True((await provider.LoginAsync("ana@b.rs", "secret")).Succeeded);
    }

    [Fact]
    public async Task A_refused_user_is_anonymous_and_the_login_fails()
    {
        // Every request is refused with 401, so both the info call and the login call fail.
        var provider = Provider(_ => new HttpResponseMessage(HttpStatusCode.Unauthorized));

        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
        var result = await provider.LoginAsync("ana@b.rs", "wrong");
        Assert.False(result.Succeeded);
        // A refused login must still report at least one message, even though the response has no
        // body.
        Assert.NotEmpty(result.ErrorList);
    }

    [Fact]
    public async Task A_failed_call_carries_the_servers_messages_or_its_status()
    {
        // The body has the shape of a validation problem with errors keyed by field. The expected
        // list holds only the message text, without the field name.
        var problem = Provider(_ => Json(new { errors = new { Email = new[] { "Email adresa je zauzeta." } } }, HttpStatusCode.BadRequest));
        var result = await problem.RegisterAsync(new RegistrationModel());
        Assert.False(result.Succeeded);
        Assert.Equal(["Email adresa je zauzeta."], result.ErrorList);

        var bare = Provider(_ => new HttpResponseMessage(HttpStatusCode.InternalServerError));
        // A 500 response with no body falls back to a message that carries the numeric status.
        Assert.Equal(["Zahtev nije uspeo (500)."], (await bare.ResetPasswordAsync("a@b.rs", "code", "123456")).ErrorList);

        var ok = Provider(_ => new HttpResponseMessage(HttpStatusCode.OK));
        // The overload that takes only an email needs just a success status.
        Assert.True((await ok.ResetPasswordAsync("a@b.rs")).Succeeded);
    }

    /// <summary>
    /// JsonContent.Create serializes the value as JSON, so the provider reads the same format it
    /// would get from a server.
    /// </summary>
    private static HttpResponseMessage Json(object value, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = JsonContent.Create(value) };

    /// <summary>
    /// Hands each request to the test's delegate and returns the response synchronously as a
    /// completed task, ignoring the cancellation token.
    /// </summary>
    private class Answering(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(answer(request));
    }
}
