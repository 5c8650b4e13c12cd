/*
 * Lets a user request a password reset link by email, rendered directly inside the login layout
 * with no role requirement. The form is bound to _model and checked by the FluentValidation
 * validator, and only a valid submit reaches Reset. A message bar at the top shows _message styled
 * by _intent. OnInitialized sets the instruction text, and Reset replaces it with a confirmation
 * and switches the intent to success once AccountManager.ResetPasswordAsync completes. Typed
 * values flow back into _model through the text field's ValueChanged callback.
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

[Layout(typeof(LoginLayout))]
[Route("/account/forgotten-password")]
public class ForgottenPasswordPage : ComponentBase
{
    /// <summary>
    /// Holds the form state across renders; the edit form and the email field both point at this
    /// same instance.
    /// </summary>
    ForgottenPasswordModel _model = new();
    string? _message;
    /// <summary>
    /// Together with _message, this sets the text and style of the top message bar; it stays at its
    /// enum default until a reset completes.
    /// </summary>
    MessageIntent _intent;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "TempTrack Pro")));
        builder.CloseComponent();

        builder.OpenComponent<FluentCard>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderForm);
        builder.CloseComponent();
    }

    void RenderForm(RenderTreeBuilder card)
    {
        card.OpenComponent<FluentEditForm>(0);
        card.AddComponentParameter(1, "Model", _model);
        // Runs only after the validator accepts _model; invalid input shows its errors in the
        // validation summary instead.
        card.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Reset));
        card.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            // Attaches FluentValidation to the enclosing form's EditContext, so both submit and
            // field edits are checked against the model's rules.
            form.OpenComponent<FluentValidationValidator>(0);
            form.CloseComponent();

            form.OpenComponent<FluentStack>(1);
            form.AddComponentParameter(2, "Orientation", Orientation.Vertical);
            form.AddComponentParameter(3, "VerticalGap", 10);
            form.AddComponentParameter(4, "Width", "320px");
            form.AddAttribute(5, "ChildContent", (RenderFragment)RenderFields);
            form.CloseComponent();

            form.OpenComponent<FluentValidationSummary>(6);
            form.CloseComponent();
        }));
        card.CloseComponent();
    }

    void RenderFields(RenderTreeBuilder stack)
    {
        stack.OpenComponent<FluentStack>(0);
        stack.AddComponentParameter(1, "Orientation", Orientation.Vertical);
        stack.AddAttribute(2, "ChildContent", (RenderFragment)(messages =>
        {
            // The message bar is only emitted when there is text; AllowDismiss set to false keeps
            // it on screen until the text changes.
            if (_message != null)
            {
                messages.OpenComponent<FluentMessageBar>(0);
                messages.AddComponentParameter(1, "Intent", _intent);
                messages.AddComponentParameter(2, "AllowDismiss", false);
                messages.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, _message)));
                messages.CloseComponent();
            }
        }));
        stack.CloseComponent();

        stack.OpenComponent<FluentStack>(3);
        stack.AddComponentParameter(4, "HorizontalAlignment", HorizontalAlignment.Center);
        stack.AddAttribute(5, "ChildContent", (RenderFragment)(heading =>
        {
            heading.OpenComponent<FluentLabel>(0);
            heading.AddComponentParameter(1, "Typo", Typography.H3);
            heading.AddComponentParameter(2, "Alignment", HorizontalAlignment.Center);
            heading.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Zaboravljena lozinka")));
            heading.CloseComponent();
        }));
        stack.CloseComponent();

        stack.OpenComponent<FluentStack>(6);
        stack.AddComponentParameter(7, "Width", "100%");
        stack.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<FluentLabel>(0);
            row.AddComponentParameter(1, "Style", "width: 80px");
            row.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Email")));
            row.CloseComponent();

            row.OpenComponent<FluentSpacer>(3);
            row.CloseComponent();

            row.OpenComponent<FluentTextField>(4);
            row.AddComponentParameter(5, "InputMode", InputMode.Email);
            row.AddComponentParameter(6, "TextFieldType", TextFieldType.Email);
            row.AddComponentParameter(7, "Style", "width: 100%");
            row.AddComponentParameter(8, "Placeholder", "user@mail.example");
            // Value, ValueChanged and ValueExpression together form a two-way binding; the
            // expression tells the edit form which model field this input edits, so validation
            // messages attach to Email.
            row.AddComponentParameter(9, "Value", _model.Email);
            row.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.Email = value; }));
            row.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => _model.Email));
            row.CloseComponent();
        }));
        stack.CloseComponent();

        stack.OpenComponent<FluentStack>(9);
        stack.AddComponentParameter(10, "VerticalAlignment", VerticalAlignment.Center);
        stack.AddComponentParameter(11, "Style", "margin-top: 32px");
        stack.AddAttribute(12, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<FluentAnchor>(0);
            actions.AddComponentParameter(1, "Appearance", Appearance.Neutral);
            actions.AddComponentParameter(2, "Href", "/account/login");
            actions.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Prijava")));
            actions.CloseComponent();

            actions.OpenComponent<FluentSpacer>(4);
            actions.CloseComponent();

            actions.OpenComponent<FluentButton>(5);
            actions.AddComponentParameter(6, "Appearance", Appearance.Accent);
            // As a submit button it triggers the form's submit, and with it the validation pass,
            // before Reset can run.
            actions.AddComponentParameter(7, "Type", ButtonType.Submit);
            actions.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Resetuj lozinku")));
            actions.CloseComponent();
        }));
        stack.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Initial instruction text, shown with the default intent before any submit.
        _message = "Unesite vašu registracionu email adresu kako bismo vam poslali link za resetovanje lozinke.";
    }

    async Task Reset()
    {
        // The message only changes after this call completes, and if it throws, the earlier
        // instruction stays. Because the callback was created with this component as receiver, the
        // page re-renders afterwards and shows the new text.
        await AccountManager.ResetPasswordAsync(_model.Email);
        _message = "Link za resetovanje lozinke je poslat na vašu email adresu.";
        _intent = MessageIntent.Success;
    }

    /// <summary>
    /// Supplied by dependency injection; Reset relies on it being set before the form is submitted.
    /// </summary>
    [Inject]
    IAccountManager AccountManager { get; set; }
}
