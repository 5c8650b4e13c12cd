/*
 * Renders nothing; as soon as it initializes, it sends the browser to the login route using the
 * WebAssembly authentication NavigateToLogin extension.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace TempTrack.UI.Layout;

public class RedirectToLogin : ComponentBase
{
    [Inject]
    private NavigationManager Navigation { get; set; }

    #pragma warning disable 1998
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }
    #pragma warning restore 1998

    protected override void OnInitialized()
    {
        Navigation.NavigateToLogin("/account/login");
    }
}
