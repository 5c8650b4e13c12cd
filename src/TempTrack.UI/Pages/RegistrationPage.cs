/*
 * Renders an account registration page entirely in C# through RenderTreeBuilder calls rather than
 * Razor markup. BuildRenderTree emits the page title and a card whose body is RenderForm; that
 * wraps RenderFormContent in an edit form bound to _registrationModel, and RenderFields lays out
 * the message bar, heading, five input rows and the action buttons. When the form passes
 * validation, Register calls AccountManager.RegisterAsync and sets _message and _intent. The page
 * then re-renders to show the outcome, and after a success it also shows a fresh, empty model.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Layout;
using TempTrack.UI.Security;

namespace TempTrack.UI.Pages;

[Route("/account/register")]
[Layout(typeof(LoginLayout))]
public class RegistrationPage : ComponentBase
{
    /// <summary>
    /// Holds the outcome text. While it is null no message bar is rendered, and only Register
    /// assigns it.
    /// </summary>
    private string _message;
    [Inject]
    private IAccountManager AccountManager { get; set; }
    /// <summary>
    /// Always assigned together with _message. The message bar reads it to pick its colour and
    /// icon.
    /// </summary>
    private MessageIntent _intent = MessageIntent.Error;

    /// <summary>
    /// Bound as the form's Model. On success it is replaced with a new instance rather than reset
    /// field by field, so the next render binds the form to fresh values.
    /// </summary>
    private RegistrationModel _registrationModel = new();

    /// <summary>
    /// Sequence numbers only need to be unique within one builder. Each nested RenderFragment gets
    /// its own builder, so the lambdas and helper methods can restart at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "TempTrack Pro")));
        builder.CloseComponent();

        builder.OpenComponent<FluentCard>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderForm);
        builder.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentEditForm>(0);
        builder.AddComponentParameter(1, "Model", _registrationModel);
        // OnValidSubmit fires only after every validator passes, so Register never sees an invalid
        // model. Because the callback is created with this as receiver, the page re-renders after
        // Register's task completes, which is how the new message appears.
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Register));
        // The EditContext supplied by the form is ignored. The fragment simply returns
        // RenderFormContent.
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
        builder.CloseComponent();
    }

    private void RenderFormContent(RenderTreeBuilder builder)
    {
        // Placed inside the form so it picks up the cascaded EditContext and runs the
        // FluentValidation rules for the model on submit and on field changes.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<FluentStack>(1);
        builder.AddComponentParameter(2, "Orientation", Orientation.Vertical);
        builder.AddComponentParameter(3, "VerticalGap", 10);
        builder.AddComponentParameter(4, "Width", "320px");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderFields);
        builder.CloseComponent();

        builder.OpenComponent<FluentValidationSummary>(6);
        builder.CloseComponent();
    }

    private void RenderFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentStack>(0);
        builder.AddComponentParameter(1, "Orientation", Orientation.Vertical);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(messageArea =>
        {
            if (_message != null)
            {
                messageArea.OpenComponent<FluentMessageBar>(0);
                messageArea.AddComponentParameter(1, "Intent", _intent);
                messageArea.AddComponentParameter(2, "AllowDismiss", false);
                messageArea.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, _message)));
                messageArea.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentStack>(3);
        builder.AddComponentParameter(4, "HorizontalAlignment", HorizontalAlignment.Center);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(heading =>
        {
            heading.OpenComponent<FluentLabel>(0);
            heading.AddComponentParameter(1, "Typo", Typography.H3);
            heading.AddComponentParameter(2, "Alignment", HorizontalAlignment.Center);
            heading.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddContent(0, "Registracija naloga")));
            heading.CloseComponent();
        }));
        builder.CloseComponent();

        // Each RenderField call reuses sequence numbers 0 to 11. Wrapping every call in its own
        // region keeps those numbers from colliding between rows, which would confuse the
        // renderer's diffing.
        builder.OpenRegion(6);
        RenderField(builder, "Email", InputMode.Email, TextFieldType.Email, "user@mail.example",
            _registrationModel.Email, () => _registrationModel.Email, value => _registrationModel.Email = value);
        builder.CloseRegion();

        builder.OpenRegion(7);
        RenderField(builder, "Lozinka", null, TextFieldType.Password, "Minimum 6 karaktera",
            _registrationModel.Password, () => _registrationModel.Password, value => _registrationModel.Password = value);
        builder.CloseRegion();

        builder.OpenRegion(8);
        RenderField(builder, "Potvrda lozinke", null, TextFieldType.Password, "******",
            _registrationModel.ConfirmedPassword, () => _registrationModel.ConfirmedPassword, value => _registrationModel.ConfirmedPassword = value);
        builder.CloseRegion();

        builder.OpenRegion(9);
        RenderField(builder, "Vaše ime", InputMode.Text, null, null,
            _registrationModel.FirstName, () => _registrationModel.FirstName, value => _registrationModel.FirstName = value);
        builder.CloseRegion();

        builder.OpenRegion(10);
        RenderField(builder, "Vaše prezime", InputMode.Text, null, null,
            _registrationModel.LastName, () => _registrationModel.LastName, value => _registrationModel.LastName = value);
        builder.CloseRegion();

        builder.OpenComponent<FluentStack>(11);
        builder.AddComponentParameter(12, "VerticalAlignment", VerticalAlignment.Center);
        builder.AddComponentParameter(13, "Style", "margin-top: 32px");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<FluentAnchor>(0);
            actions.AddComponentParameter(1, "Appearance", Appearance.Neutral);
            actions.AddComponentParameter(2, "Href", "/account/login");
            actions.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddContent(0, "Prijava")));
            actions.CloseComponent();

            actions.OpenComponent<FluentSpacer>(4);
            actions.CloseComponent();

            actions.OpenComponent<FluentButton>(5);
            actions.AddComponentParameter(6, "Appearance", Appearance.Accent);
            actions.AddComponentParameter(7, "Type", ButtonType.Submit);
            actions.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Kreiraj nalog")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Passing null for inputMode, fieldType or placeholder omits that parameter, so the text field
    /// keeps its own default. value, valueExpression and setValue together reproduce two-way
    /// binding. For the Email row, typing updates _registrationModel.Email, and the expression
    /// tells validation which property the messages belong to.
    /// </summary>
    private void RenderField(RenderTreeBuilder builder, string label, InputMode? inputMode, TextFieldType? fieldType,
        string placeholder, string value, Expression<Func<string>> valueExpression, Action<string> setValue)
    {
        builder.OpenComponent<FluentStack>(0);
        builder.AddComponentParameter(1, "Width", "100%");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<FluentLabel>(0);
            row.AddComponentParameter(1, "Style", "width: 160px");
            row.AddAttribute(2, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, label)));
            row.CloseComponent();

            row.OpenComponent<FluentSpacer>(3);
            row.CloseComponent();

            row.OpenComponent<FluentTextField>(4);
            if (inputMode != null)
            {
                row.AddComponentParameter(5, "InputMode", inputMode);
            }
            if (fieldType != null)
            {
                row.AddComponentParameter(6, "TextFieldType", fieldType);
            }
            if (placeholder != null)
            {
                row.AddComponentParameter(7, "Placeholder", placeholder);
            }
            row.AddComponentParameter(8, "Style", "width: 100%");
            row.AddComponentParameter(9, "Value", value);
            // Wrapped with this as receiver, so each edit writes into the model and re-renders the
            // page.
            row.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            row.AddComponentParameter(11, "ValueExpression", valueExpression);
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Any exception is caught and shown through the same message bar, so a failed call never
    /// escapes the submit handler.
    /// </summary>
    private async Task Register()
    {
        try
        {
            var result = await AccountManager.RegisterAsync(_registrationModel);
            if (!result.Succeeded)
            {
                // Only the first entry of ErrorList is displayed.
                _message = result.ErrorList[0];
                _intent = MessageIntent.Error;
            }
            else
            {
                _message = "Uspešno ste se registrovali. Proverite svoj email i potvrdite registraciju.";
                _intent = MessageIntent.Success;
                // Replacing the model clears every field after a successful registration. The
                // success message stays visible because _message is page state, not part of the
                // model.
                _registrationModel = new RegistrationModel();
            }
        }
        catch (Exception ex)
        {
            _message = ex.Message;
            _intent = MessageIntent.Error;
        }
    }
}
