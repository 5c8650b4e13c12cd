/*
 * Renders the sign-in page inside LoginLayout: a card with an edit form for email and password, a
 * message bar, links to the forgotten-password and registration pages, and a submit button.
 * OnParametersSet maps the Reason query parameter to an optional banner text and its intent. A
 * valid submit runs Login, which calls IAccountManager.LoginAsync with the model's values. Success
 * navigates to the home route; a failed result or an exception puts an error message in the
 * banner. The render tree reads the shared fields _message, _intent and _loginModel on each
 * render.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Blazored.FluentValidation;
using TempTrack.UI.Security;
using FluentValidation;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Helpers;
using TempTrack.UI.Layout;

namespace TempTrack.UI.Pages;

[Layout(typeof(LoginLayout))]
[Route("/account/login")]
public class LoginPage : ComponentBase
{
    /// <summary>
    /// Bound from the query string, for example /account/login?reason=confirmed; only
    /// OnParametersSet reads it, to choose the banner.
    /// </summary>
    [SupplyParameterFromQuery]
    public string? Reason { get; set; }

    /// <summary>
    /// Banner text; null hides the message bar entirely. Set from Reason on each parameter update
    /// and by Login on failure.
    /// </summary>
    private string? _message;
    /// <summary>
    /// This initial value is replaced in OnParametersSet, which runs before the first render.
    /// </summary>
    private MessageIntent _intent = MessageIntent.Error;
    /// <summary>
    /// Single model instance the form edits and validates; the text fields write into it through
    /// their ValueChanged callbacks.
    /// </summary>
    private LoginModel _loginModel = new();

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IAccountManager AccountManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TempTrack Pro")));
        builder.CloseComponent();

        builder.OpenComponent<FluentCard>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<FluentEditForm>(5);
            card.AddComponentParameter(6, "Model", _loginModel);
            // Fires only after validation on the EditContext passes; with invalid input the page
            // stays as it is, shows the messages and does not call Login.
            card.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Login));
            card.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // Attaches FluentValidation rules for the model to the form's EditContext, so
                // those rules decide whether OnValidSubmit fires.
                form.OpenComponent<FluentValidationValidator>(9);
                form.CloseComponent();

                form.OpenComponent<FluentStack>(10);
                form.AddComponentParameter(11, "Orientation", Orientation.Vertical);
                form.AddComponentParameter(12, "VerticalGap", 10);
                form.AddComponentParameter(13, "Width", "320px");
                form.AddAttribute(14, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<FluentStack>(15);
                    stack.AddComponentParameter(16, "Orientation", Orientation.Vertical);
                    stack.AddAttribute(17, "ChildContent", (RenderFragment)(messageRow =>
                    {
                        // Rendered only when a message exists; AllowDismiss false keeps it visible
                        // until the page state changes it.
                        if (_message != null)
                        {
                            messageRow.OpenComponent<FluentMessageBar>(18);
                            messageRow.AddComponentParameter(19, "Intent", _intent);
                            messageRow.AddComponentParameter(20, "AllowDismiss", false);
                            messageRow.AddAttribute(21, "ChildContent", (RenderFragment)(bar => bar.AddContent(22, _message)));
                            messageRow.CloseComponent();
                        }
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<FluentStack>(23);
                    stack.AddComponentParameter(24, "HorizontalAlignment", HorizontalAlignment.Center);
                    stack.AddAttribute(25, "ChildContent", (RenderFragment)(headerRow =>
                    {
                        headerRow.OpenComponent<FluentLabel>(26);
                        headerRow.AddComponentParameter(27, "Typo", Typography.H3);
                        headerRow.AddComponentParameter(28, "Alignment", HorizontalAlignment.Center);
                        headerRow.AddAttribute(29, "ChildContent", (RenderFragment)(label => label.AddContent(30, "Prijava na sistem")));
                        headerRow.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<FluentStack>(31);
                    stack.AddComponentParameter(32, "Width", "100%");
                    stack.AddAttribute(33, "ChildContent", (RenderFragment)(emailRow =>
                    {
                        emailRow.OpenComponent<FluentLabel>(34);
                        emailRow.AddComponentParameter(35, "Style", "width: 80px");
                        emailRow.AddAttribute(36, "ChildContent", (RenderFragment)(label => label.AddContent(37, "Email")));
                        emailRow.CloseComponent();

                        emailRow.OpenComponent<FluentSpacer>(38);
                        emailRow.CloseComponent();

                        emailRow.OpenComponent<FluentTextField>(39);
                        emailRow.AddComponentParameter(40, "InputMode", InputMode.Email);
                        emailRow.AddComponentParameter(41, "TextFieldType", TextFieldType.Email);
                        emailRow.AddComponentParameter(42, "Style", "width: 100%");
                        emailRow.AddComponentParameter(43, "Placeholder", "user@mail.example");
                        emailRow.AddComponentParameter(44, "Value", _loginModel.Email);
                        // Writes the typed value into the model; the callback has this page as
                        // receiver, so the page re-renders after each change.
                        emailRow.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _loginModel.Email = value; }));
                        // Names the model property, so validation messages for Email attach to
                        // this field.
                        emailRow.AddComponentParameter(46, "ValueExpression", (Expression<Func<string>>)(() => _loginModel.Email));
                        emailRow.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<FluentStack>(47);
                    stack.AddComponentParameter(48, "Width", "100%");
                    stack.AddAttribute(49, "ChildContent", (RenderFragment)(passwordRow =>
                    {
                        passwordRow.OpenComponent<FluentLabel>(50);
                        passwordRow.AddComponentParameter(51, "Style", "width: 80px");
                        passwordRow.AddAttribute(52, "ChildContent", (RenderFragment)(label => label.AddContent(53, "Lozinka")));
                        passwordRow.CloseComponent();

                        passwordRow.OpenComponent<FluentSpacer>(54);
                        passwordRow.CloseComponent();

                        passwordRow.OpenComponent<FluentTextField>(55);
                        passwordRow.AddComponentParameter(56, "TextFieldType", TextFieldType.Password);
                        passwordRow.AddComponentParameter(57, "Placeholder", "****");
                        passwordRow.AddComponentParameter(58, "Style", "width: 100%");
                        // Same binding pattern as the email field, applied to Password.
                        passwordRow.AddComponentParameter(59, "Value", _loginModel.Password);
                        passwordRow.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _loginModel.Password = value; }));
                        passwordRow.AddComponentParameter(61, "ValueExpression", (Expression<Func<string>>)(() => _loginModel.Password));
                        passwordRow.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<FluentStack>(62);
                    stack.AddComponentParameter(63, "VerticalAlignment", VerticalAlignment.Center);
                    stack.AddComponentParameter(64, "Style", "margin-top: 32px");
                    stack.AddAttribute(65, "ChildContent", (RenderFragment)(actionRow =>
                    {
                        actionRow.OpenComponent<FluentAnchor>(66);
                        actionRow.AddComponentParameter(67, "Appearance", Appearance.Hypertext);
                        actionRow.AddComponentParameter(68, "Href", "/account/forgotten-password");
                        actionRow.AddAttribute(69, "ChildContent", (RenderFragment)(link => link.AddContent(70, "Zaboravili ste lozinku?")));
                        actionRow.CloseComponent();

                        actionRow.OpenComponent<FluentSpacer>(71);
                        actionRow.CloseComponent();

                        actionRow.OpenComponent<FluentAnchor>(72);
                        actionRow.AddComponentParameter(73, "Appearance", Appearance.Neutral);
                        actionRow.AddComponentParameter(74, "Href", "/account/register");
                        actionRow.AddAttribute(75, "ChildContent", (RenderFragment)(link => link.AddContent(76, "Kreiraj nalog")));
                        actionRow.CloseComponent();

                        // As a submit button it submits the enclosing form, which validates before
                        // calling Login.
                        actionRow.OpenComponent<FluentButton>(77);
                        actionRow.AddComponentParameter(78, "Appearance", Appearance.Accent);
                        actionRow.AddComponentParameter(79, "Type", ButtonType.Submit);
                        actionRow.AddAttribute(80, "ChildContent", (RenderFragment)(button => button.AddContent(81, "Prijavi se")));
                        actionRow.CloseComponent();
                    }));
                    stack.CloseComponent();
                }));
                form.CloseComponent();

                // Lists the form's validation messages below the fields.
                form.OpenComponent<FluentValidationSummary>(82);
                form.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter update, so a query change resets the banner and replaces any login
    /// error shown earlier.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Strings match exactly and case-sensitively: reason=confirmed gives the success text,
        // while reason=Confirmed, any other value or no parameter gives null and hides the bar.
        _message = Reason switch
        {
            "sessionExpired" => "Vaša sesija je istekla. Molimo prijavite se ponovo.",
            "confirmed" => "Uspešno ste potvrdili vaš nalog. Sada se možete prijaviti.",
            _ => null
        };

        // Kept in step with the message mapping; the default Info has no visible effect, because
        // the message is null in that case.
        _intent = Reason switch
        {
            "sessionExpired" => MessageIntent.Error,
            "confirmed" => MessageIntent.Success,
            _ => MessageIntent.Info
        };
    }

    private async Task Login()
    {
        try
        {
            // Credentials come straight from the validated model; the result's Succeeded flag
            // decides between the error banner and navigation.
            var loginResult = await AccountManager.LoginAsync(_loginModel.Email, _loginModel.Password);
            if (!loginResult.Succeeded)
            {
                // Login runs through an EventCallback with this page as receiver, so the page
                // re-renders after it returns and shows this text.
                _message = "Neuspešna prijava. Pokušajte ponovo.";
                _intent = MessageIntent.Error;
                return;
            }

            // Client-side navigation to the home route, which requires authorization.
            NavigationManager.NavigateTo("/", false);
        }
        catch (Exception ex)
        {
            // Any exception from the login call gets the same text as a rejected login, so the
            // user sees no difference between the two.
            _message = "Neuspešna prijava. Pokušajte ponovo.";
            _intent = MessageIntent.Error;
        }
    }
}
