/*
 * Renders a dialog form, built directly with RenderTreeBuilder, that edits a UserInfo passed in as
 * Content. The form shows the names, a read-only email and one checkbox per role fetched from the
 * API. Each input writes straight into Content through its ValueChanged callback, and the role
 * checkboxes add or remove role names in Content.Roles. Roles load in OnInitializedAsync, so the
 * first render shows no checkboxes and they appear on the re-render after the fetch completes.
 * Submitting a valid form calls Save, which PUTs Content and closes the hosting FluentDialog only
 * on a success status.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Components;

public class UserEditDialog : ComponentBase, IDialogContentComponent<UserInfo>
{
    /// <summary>
    /// The object the form edits in place; every change is written to it immediately, so edits stay
    /// on this instance even if the dialog is cancelled.
    /// </summary>
    [Parameter] public UserInfo Content { get; set; } = null!;

    /// <summary>
    /// The enclosing dialog, supplied by cascade, used to close on save or cancel.
    /// </summary>
    [CascadingParameter] public FluentDialog Dialog { get; set; } = null!;

    [Inject] private ApiClient ApiClient { get; set; } = null!;
    
    /// <summary>
    /// Starts empty so the role loop renders nothing until OnInitializedAsync replaces it.
    /// </summary>
    private IEnumerable<Role> _roles = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        // The role loop below reuses 37 for every checkbox, which the diff then matches by
        // position.
        builder.OpenComponent<FluentEditForm>(0);
        builder.AddComponentParameter(1, "Model", Content);
        // OnValidSubmit means Save runs only after FluentEditForm's validation of Content passes.
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<FluentStack>(4);
            form.AddComponentParameter(5, "Orientation", Orientation.Vertical);
            form.AddAttribute(6, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<FluentTextField>(7);
                stack.AddComponentParameter(8, "Label", "Ime");
                stack.AddComponentParameter(9, "Style", "width: 100%");
                stack.AddComponentParameter(10, "Value", Content.FirstName);
                stack.AddComponentParameter(11, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => { Content.FirstName = value; }));
                // ValueExpression tells the EditContext which field this input is bound to, so
                // validation messages and field state attach to Content.FirstName; the same
                // pattern repeats for the other text fields.
                stack.AddComponentParameter(12, "ValueExpression", (Expression<Func<string>>)(() => Content.FirstName));
                stack.CloseComponent();

                stack.OpenComponent<FluentTextField>(14);
                stack.AddComponentParameter(15, "Label", "Prezime");
                stack.AddComponentParameter(16, "Style", "width: 100%");
                stack.AddComponentParameter(17, "Value", Content.LastName);
                stack.AddComponentParameter(18, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => { Content.LastName = value; }));
                stack.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => Content.LastName));
                stack.CloseComponent();

                stack.OpenComponent<FluentTextField>(21);
                stack.AddComponentParameter(22, "Label", "Email");
                stack.AddComponentParameter(23, "ReadOnly", true);
                stack.AddComponentParameter(24, "Style", "width: 100%");
                stack.AddComponentParameter(25, "Value", Content.Email);
                stack.AddComponentParameter(26, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => { Content.Email = value; }));
                stack.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => Content.Email));
                stack.CloseComponent();

                stack.OpenComponent<FluentLabel>(29);
                stack.AddAttribute(30, "ChildContent", (RenderFragment)(label => label.AddContent(31, "Uloga")));
                stack.CloseComponent();

                stack.OpenComponent<FluentStack>(33);
                stack.AddComponentParameter(34, "Wrap", true);
                stack.AddComponentParameter(35, "Width", "100%");
                stack.AddAttribute(36, "ChildContent", (RenderFragment)(roles =>
                {
                    // One checkbox per role from the API; its checked state is recomputed from
                    // Content.Roles on every render, and each closure captures that iteration's
                    // role.
                    foreach (var role in _roles)
                    {
                        roles.OpenComponent<FluentCheckbox>(37);
                        roles.AddComponentParameter(38, "Value", IsInRole(role));
                        roles.AddComponentParameter(39, "ValueChanged",
                            EventCallback.Factory.Create<bool>(this, selected => SetRole(role, selected)));
                        roles.AddAttribute(40, "ChildContent", (RenderFragment)(checkbox => checkbox.AddContent(41, role.Name)));
                        roles.CloseComponent();
                    }
                }));
                stack.CloseComponent();

                stack.OpenComponent<FluentStack>(43);
                stack.AddComponentParameter(44, "Width", "100%");
                stack.AddComponentParameter(45, "Style", "margin-top: 24px");
                stack.AddAttribute(46, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<FluentSpacer>(47);
                    buttons.CloseComponent();

                    buttons.OpenComponent<FluentButton>(49);
                    buttons.AddComponentParameter(50, "Appearance", Appearance.Neutral);
                    // Type Button keeps this click from submitting the form, so cancelling skips
                    // both validation and Save.
                    buttons.AddComponentParameter(51, "Type", ButtonType.Button);
                    buttons.AddComponentParameter(52, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog.CancelAsync()));
                    buttons.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(54, "Otkaži")));
                    buttons.CloseComponent();

                    buttons.OpenComponent<FluentButton>(56);
                    buttons.AddComponentParameter(57, "Appearance", Appearance.Accent);
                    // The submit button has no OnClick; it submits the enclosing form, which runs
                    // validation and then Save.
                    buttons.AddComponentParameter(58, "Type", ButtonType.Submit);
                    buttons.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(60, "Sačuvaj")));
                    buttons.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Roles are fetched once per component instance and are not refreshed while the dialog
        // stays open.
        _roles = await ApiClient.GetRoles();
    }

    /// <summary>
    /// Roles are matched by name: a role is checked when its Name appears in Content.Roles.
    /// </summary>
    private bool IsInRole(Role role)
    {
        return Content.Roles.Contains(role.Name);
    }

    /// <summary>
    /// Mutates Content.Roles directly; checking adds the name and unchecking removes it, so the
    /// list sent by Save reflects the final checkbox states.
    /// </summary>
    private void SetRole(Role role, bool selected)
    {
        if (selected)
            Content.Roles.Add(role.Name);
        else
            Content.Roles.Remove(role.Name);
    }

    /// <summary>
    /// Sends the whole edited Content. EnsureSuccessStatusCode turns a non-success reply into an
    /// exception, so the dialog closes only when the update succeeds.
    /// </summary>
    private async Task Save()
    {
        try
        {
            var response = await ApiClient.UpdateUser(Content);
            response.EnsureSuccessStatusCode();

            await Dialog.CloseAsync();
        }
        catch (Exception e)
        {
            // The exception is logged to the console and rethrown, leaving the dialog open with
            // the user's edits still in Content.
            Console.WriteLine(e);
            throw;
        }
    }
}
