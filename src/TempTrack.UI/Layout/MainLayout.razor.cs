/*
 * Builds the page frame that every routed page appears in. At the top is a theme component bound
 * two-way to Mode and OfficeColor. Below it, a layout holds a header (home link, spacer, login
 * display), a horizontal row with the nav menu and the page body inside an error boundary, and a
 * footer. Toast and dialog providers sit at the root, outside the layout, so pages can show toasts
 * and dialogs anywhere. OnInitialized sets the starting theme before the first render, and after
 * that the theme component can push changes back through the bound callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;

namespace TempTrack.UI.Layout;

public class MainLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Each value is passed with its matching Changed callback, so edits made inside the theme
        // component are written back to Mode and OfficeColor.
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDesignTheme>(0);
        __builder.AddComponentParameter(1, "Mode", Mode);
        // The inferred callback runs the setter lambda; because this is the receiver, the layout
        // re-renders after Mode is assigned.
        __builder.AddComponentParameter(2, "ModeChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.FluentUI.AspNetCore.Components.DesignThemeModes>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Mode = __value, Mode)));
        __builder.AddComponentParameter(3, "OfficeColor", OfficeColor);
        __builder.AddComponentParameter(4, "OfficeColorChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.FluentUI.AspNetCore.Components.OfficeColor?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => OfficeColor = __value, OfficeColor)));
        __builder.CloseComponent();
        __builder.AddMarkupContent(5, "\r\n");
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentLayout>(6);
        __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentHeader>(8);
            __builder2.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                // The title links to the site root, and the fill-color CSS variable keeps its
                // colour in step with the theme.
                __builder3.AddMarkupContent(10, "<a href=\"/\" style=\"color: var(--fill-color); text-decoration: none; width: 100%\">TempTrack Pro</a>\r\n        ");
                // The spacer takes up the free width, which pushes LoginDisplay to the far end of
                // the header.
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentSpacer>(11);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(12, "\r\n        ");
                __builder3.OpenComponent<TempTrack.UI.Layout.LoginDisplay>(13);
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(14, "\r\n    ");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(15);
            __builder2.AddComponentParameter(16, "Class", "main");
            __builder2.AddComponentParameter(17, "Orientation", Microsoft.FluentUI.AspNetCore.Components.Orientation.Horizontal);
            __builder2.AddComponentParameter(18, "Width", "100%");
            __builder2.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<TempTrack.UI.Layout.NavMenu>(20);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(21, "\r\n        ");
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentBodyContent>(22);
                __builder3.AddComponentParameter(23, "Class", "body-content");
                __builder3.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    // The error boundary catches exceptions thrown while rendering the routed
                    // page, so the header, nav menu and footer stay in place.
                    __builder4.OpenComponent<Microsoft.AspNetCore.Components.Web.ErrorBoundary>(25);
                    __builder4.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.OpenElement(27, "div");
                        __builder5.AddAttribute(28, "class", "content");
                        // Body is the routed page content that LayoutComponentBase passes to the
                        // layout.
                        __builder5.AddContent(29, Body);
                        __builder5.CloseElement();
                    }
                    ));
                    // When the page throws, only the exception's Message is shown, inside a
                    // blazor-error-boundary div, in place of the page content.
                    __builder4.AddAttribute(30, "ErrorContent", (Microsoft.AspNetCore.Components.RenderFragment<Exception>)((ex) => (__builder5) => {
                        __builder5.OpenElement(31, "div");
                        __builder5.AddAttribute(32, "class", "blazor-error-boundary");
                        __builder5.AddContent(33, ex.Message);
                        __builder5.CloseElement();
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(34, "\r\n    ");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentFooter>(35);
            __builder2.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                // Footer links use target _blank, so they open in a new browser tab and the app
                // stays open.
                __builder3.AddMarkupContent(37, "<a href=\"https://product.example\" target=\"_blank\">TempTrack Pro &copy;&nbsp;2024</a>\r\n        ");
                // The spacer pushes the second footer link to the opposite end from the first.
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentSpacer>(38);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(39, "\r\n        ");
                __builder3.AddMarkupContent(40, "<a href=\"https://brivirio.example\" target=\"_blank\" style=\"margin-left: 4px\">briviRio d.o.o</a>");
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(41, "\r\n\r\n");
        // Shows at most 10 toasts at one time.
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentToastProvider>(42);
        __builder.AddComponentParameter(43, "MaxToastCount", 10);
        __builder.CloseComponent();
        __builder.AddMarkupContent(44, "\r\n");
        // The dialog provider sits at the root, outside FluentLayout, so dialogs opened from any
        // page have a host to render into.
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDialogProvider>(45);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Bound two-way to the theme component; it starts as Light, set in OnInitialized.
    /// </summary>
    public DesignThemeModes Mode { get; set; }
    /// <summary>
    /// Nullable so it matches the OfficeColor? type of the OfficeColorChanged callback.
    /// </summary>
    public OfficeColor? OfficeColor { get; set; }

    /// <summary>
    /// Runs once, before the first render, so the app always starts in light mode with the Visio
    /// colour. After that, only the theme component's callbacks change these values, because
    /// OnInitialized does not run again on later renders.
    /// </summary>
    protected override void OnInitialized()
    {
        Mode = DesignThemeModes.Light;
        OfficeColor = Microsoft.FluentUI.AspNetCore.Components.OfficeColor.Visio;
    }
}
