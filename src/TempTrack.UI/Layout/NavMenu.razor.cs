/*
 * Builds the side navigation as a render tree: a checkbox-and-label toggle, then a collapsible
 * Fluent nav menu whose items depend on the signed-in user's roles. The only state is the
 * `expanded` field. It is passed into the menu's Expanded parameter, and the ExpandedChanged
 * callback writes it back, so each re-render gives the menu the state it last reported.
 * Role-dependent items sit inside AuthorizeView components, which read the authentication state
 * that must cascade from higher in the tree. Items outside those wrappers render for everyone.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Color = Microsoft.FluentUI.AspNetCore.Components.Color;

namespace TempTrack.UI.Layout;

/// <summary>
/// Side navigation: a public dashboard link, role-gated administration and alerts, and a reports
/// group visible to everyone who sees the menu.
/// </summary>
public class NavMenu : ComponentBase
{
    /// <summary>
    /// Mirrors the menu's expanded state via two-way binding; starts collapsed.
    /// </summary>
    private bool expanded = false;

    /// <summary>
    /// Elements and components are opened and closed in strict nesting order: the three closing
    /// calls at the end close the nav menu, then the nav, then the outer div. Each sequence number
    /// is a fixed constant, unique within this method, and the renderer diffs successive renders by
    /// these numbers. A new item therefore needs its own numbers that do not clash with existing
    /// ones.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Outer container for both the toggle and the nav; it is closed by the final CloseElement.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "navmenu");
        // The checkbox and its label act as the narrow-screen toggle; CustomToggle on the nav menu
        // hands the toggle control to this markup, so the id must match the label's "for".
        __builder.AddMarkupContent(2, "<input type=\"checkbox\" title=\"Menu expand/collapse toggle\" id=\"navmenu-toggle\" class=\"navmenu-icon\">\r\n    ");
        __builder.OpenElement(3, "label");
        __builder.AddAttribute(4, "for", "navmenu-toggle");
        __builder.AddAttribute(5, "class", "navmenu-icon");
        // The icon component is generic over the icon type, and it is also given a Navigation
        // instance as its Value. Both must name the same icon.
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentIcon<Navigation>>(6);
        __builder.AddComponentParameter(7, "Value", new Navigation());
        __builder.AddComponentParameter(8, "Color", Color.Fill);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n    ");
        // The nav element wraps only the menu component; it is closed by the second-to-last
        // CloseElement.
        __builder.OpenElement(10, "nav");
        __builder.AddAttribute(11, "class", "sitenav");
        // aria-labelledby points at the nav menu's Id, so renaming "main-menu" in one place
        // requires renaming it in the other.
        __builder.AddAttribute(12, "aria-labelledby", "main-menu");
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavMenu>(13);
        __builder.AddComponentParameter(14, "Id", "main-menu");
        __builder.AddComponentParameter(15, "Width", 250);
        // Collapsible together with CustomToggle means the menu can collapse, but the visible
        // toggle control is the label above rather than one the menu draws.
        __builder.AddComponentParameter(16, "Collapsible", true);
        __builder.AddComponentParameter(17, "Title", "Navigation menu");
        __builder.AddComponentParameter(18, "CustomToggle", true);
        // Two-way binding, step one: the current field value goes in here. For example, if the
        // menu expands, it raises ExpandedChanged with true, the lambda on the next line sets
        // `expanded` to true, and the callback, created with this component as receiver, triggers
        // a re-render that passes true back in.
        __builder.AddComponentParameter(19, "Expanded", expanded);
        __builder.AddComponentParameter(20, "ExpandedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => expanded = __value, expanded)));
        // This fragment does not run while BuildRenderTree runs. The nav menu invokes it when it
        // renders its own content, with its own builder, here __builder2.
        __builder.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(22);
            __builder2.AddComponentParameter(23, "Href", "/");
            // NavLinkMatch.All keeps the root link from being highlighted on every page, since
            // every path starts with "/".
            __builder2.AddComponentParameter(24, "Match", Microsoft.AspNetCore.Components.Routing.NavLinkMatch.All);
            __builder2.AddComponentParameter(25, "Icon", new Board());
            __builder2.AddComponentParameter(26, "IconColor", Microsoft.FluentUI.AspNetCore.Components.Color.Accent);
            __builder2.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(28, "Kontrolna tabla");
            }
            ));
            __builder2.CloseComponent();
            // Whitespace markup between siblings takes its own sequence number like any other
            // frame.
            __builder2.AddMarkupContent(29, "\r\n            \r\n            ");
            // Only users in the Admin role see device and user management; the link being hidden
            // does not by itself restrict the pages.
            __builder2.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(30);
            // Roles takes a comma-separated list and passes a user who is in any one of them.
            // Adding a second role here would therefore widen access rather than narrow it.
            __builder2.AddComponentParameter(31, "Roles", "Admin");
            // The context parameter is unused; the fragment only needs to render when the role
            // check passes.
            __builder2.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((context) => (__builder3) => {
                // This group is emitted only inside the authorized branch, so for other users the
                // whole group, title included, is absent and not just its links.
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavGroup>(33);
                __builder3.AddComponentParameter(34, "Title", "Administracija");
                __builder3.AddComponentParameter(35, "Icon", new BinderTriangle());
                __builder3.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(37);
                    __builder4.AddComponentParameter(38, "Icon", new Bluetooth());
                    // The tooltip repeats the link text, so the collapsed menu still shows what
                    // the link is.
                    __builder4.AddComponentParameter(39, "Tooltip", "Senzori");
                    __builder4.AddComponentParameter(40, "Href", "/devices");
                    __builder4.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(42, "Senzori");
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(43, "\r\n                    ");
                    __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(44);
                    __builder4.AddComponentParameter(45, "Icon", new PersonAccounts());
                    __builder4.AddComponentParameter(46, "Tooltip", "Korisnici");
                    __builder4.AddComponentParameter(47, "Href", "/users");
                    __builder4.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(49, "Korisnici");
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            // The AuthorizeView has no NotAuthorized or Authorizing content, so users outside the
            // role get nothing rendered in this position.
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(50, "\r\n            ");
            // Alerts are shown to the ResponsibleUser role only; an Admin without that role does
            // not see this link.
            __builder2.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(51);
            __builder2.AddComponentParameter(52, "Roles", "ResponsibleUser");
            // Same pattern as the Admin block: the fragment receives the authentication state but
            // ignores it, and the role check alone decides whether it renders.
            __builder2.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((context) => (__builder3) => {
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(54);
                __builder3.AddComponentParameter(55, "Icon", new Alert());
                __builder3.AddComponentParameter(56, "Tooltip", "Alarmi");
                // Like the other links, this one has no Match parameter, unlike the root link,
                // which sets NavLinkMatch.All.
                __builder3.AddComponentParameter(57, "Href", "/alerts");
                __builder3.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(59, "Alarmi");
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            // The Admin and ResponsibleUser checks are independent, so a user who holds both roles
            // sees both the administration group and the alerts link.
            __builder2.AddMarkupContent(60, "\r\n            \r\n            ");
            // The reports group has no role check, so any user who can see the menu gets all three
            // report links.
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavGroup>(61);
            // Unlike the two AuthorizeView blocks, this group is a direct child of the menu, so it
            // appears even for an unauthenticated user who reaches the layout.
            __builder2.AddComponentParameter(62, "Title", "Izveštaji");
            __builder2.AddComponentParameter(63, "Icon", new ChartMultiple());
            __builder2.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(65);
                __builder3.AddComponentParameter(66, "Icon", new Clock());
                __builder3.AddComponentParameter(67, "Tooltip", "Temperature po satima");
                // All three report links share the /reports/ path prefix. A report page must be
                // routed at exactly these paths for the links to reach it.
                __builder3.AddComponentParameter(68, "Href", "/reports/hourly-report");
                __builder3.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(70, "Po satima");
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(71, "\r\n                ");
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(72);
                __builder3.AddComponentParameter(73, "Icon", new Temperature());
                // The tooltip here is longer than the visible label, so the label can stay short
                // while the collapsed menu still describes the report.
                __builder3.AddComponentParameter(74, "Tooltip", "Minimalne i maksimalne temperature i vlažnost");
                __builder3.AddComponentParameter(75, "Href", "/reports/min-max");
                __builder3.AddAttribute(76, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(77, "Min Max");
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(78, "\r\n                ");
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentNavLink>(79);
                __builder3.AddComponentParameter(80, "Icon", new ArrowTrending());
                __builder3.AddComponentParameter(81, "Tooltip", "Prekoračenja temperature i vlažnost");
                __builder3.AddComponentParameter(82, "Href", "/reports/overflow");
                __builder3.AddAttribute(83, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    // Added as markup rather than text, so the label is inserted as raw HTML.
                    __builder4.AddMarkupContent(84, "Prekoračenja");
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            // Closes the reports group. That is the last child inside the menu's content fragment.
            __builder2.CloseComponent();
        }
        ));
        // Closes the FluentNavMenu component opened before the nav menu's parameters. The nav
        // element and outer div close after it, in reverse order of opening.
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
