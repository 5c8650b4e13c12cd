/*
 * Lets a user set a new password from a reset link. The reset code comes from the query key "Code"
 * and the email from "Email". Both are sent with the form's new password to the account manager.
 * The outcome is reported by setting a message text and its intent, and a successful reset leads
 * on to the login page after a short pause.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Layout;
using TempTrack.UI.Security;

namespace TempTrack.UI.Pages;

public partial class ResetPasswordPage
{
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IAccountManager AccountManager { get; set; } = default!;

    private string? _message;
    private MessageIntent _intent = MessageIntent.Error;
    private ResetPasswordModel _model = new();

    [SupplyParameterFromQuery(Name = "Code")]
    public string? ResetCode { get; set; }

    [SupplyParameterFromQuery]
    public string? Email { get; set; } 

    private async Task ResetPassword()
    {
        try
        {
            var result = await AccountManager.ResetPasswordAsync(Email!, ResetCode!, _model.NewPassword);
            if (result.Succeeded)
            {
                _message = "Uspešno ste promenili lozinku. Bićete preusmereni na stranicu za prijavu.";
                _intent = MessageIntent.Success;

                // Forces a render so the success message appears during the three-second wait,
                // before navigation leaves the page.
                StateHasChanged();
                await Task.Delay(3000);
                NavigationManager.NavigateToLogin("/account/login");
                return;
            }

            _intent = MessageIntent.Error;
            _message = "Došlo je do greške prilikom promene lozinke. Pokušajte ponovo.";
        }
        catch
        {
            _intent = MessageIntent.Error;
            _message = "Došlo je do greške prilikom promene lozinke. Pokušajte ponovo.";
        }
    }
}
