/*
 * Shows a profile menu at the end of a horizontal stack, but only when the user is authenticated,
 * filled from the current user's claims. Its header button starts sign-out through the injected
 * account manager. No content is given for anonymous users, so they see nothing from this
 * component.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using TempTrack.UI.Helpers;
using TempTrack.UI.Security;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace TempTrack.UI.Layout;

public class LoginDisplay : ComponentBase
{
    /// <summary>
    /// Filled by the framework before rendering; BeginLogOut relies on it being set.
    /// </summary>
    [Inject]
    private IAccountManager AccountManager { get; set; }

    #pragma warning disable 1998
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        // The Authorized fragment receives the AuthenticationState, and its User supplies every
        // profile field below.
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((context) => (__builder2) => {
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(2);
            __builder2.AddComponentParameter(3, "HorizontalAlignment", Microsoft.FluentUI.AspNetCore.Components.HorizontalAlignment.End);
            __builder2.AddComponentParameter(4, "VerticalAlignment", Microsoft.FluentUI.AspNetCore.Components.VerticalAlignment.Center);
            __builder2.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentProfileMenu>(6);
                __builder3.AddComponentParameter(7, "Initials", context.User.Initials());
                __builder3.AddComponentParameter(8, "FullName", context.User.GivenName());
                // The e-mail slot shows Identity.Name, which is whatever claim the identity maps
                // to its name.
                __builder3.AddComponentParameter(9, "EMail", context.User.Identity.Name);
                __builder3.AddComponentParameter(10, "PopoverStyle", "min-width: 330px;");
                __builder3.AddComponentParameter(11, "HeaderButton", "Odjavi me");
                // Creating the callback with this as receiver makes Blazor re-render this
                // component once the returned logout task finishes.
                __builder3.AddComponentParameter(12, "OnHeaderButtonClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, BeginLogOut));
                __builder3.AddComponentParameter(13, "FooterLink", "Moj nalog");
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
    #pragma warning restore 1998

    /// <summary>
    /// Returns the account manager's task without awaiting it, so the menu's callback waits for the
    /// whole logout to complete.
    /// </summary>
    public Task BeginLogOut()
    {
        return AccountManager.LogoutAsync();
    }
}
