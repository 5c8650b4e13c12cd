/*
 * Builds the hourly report page: a page title, a toolbar with a date picker, a sensor dropdown and
 * a PDF button, and a card that holds a data grid of hourly minimum, average and maximum
 * temperatures. The picker and the dropdown are two-way bound to the Date and SelectedDevice
 * properties, and the setters of both properties reload the grid rows. The button calls Print, and
 * its spinner follows _isPdfGenerating. The grid reads _dataSource, so a new array assigned there
 * appears on the next render. Each integer passed to the builder is a sequence number that Blazor
 * uses to match render frames between renders.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;

namespace TempTrack.UI.Pages.Reports;

public partial class HourlyReport
{
    /// <summary>
    /// Sequence numbers have to stay tied to their source positions, because Blazor's diff compares
    /// frames by them; if they are renumbered, unchanged elements can be treated as replaced.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(2, "Temperature po satima | TempTrack Pro");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");

        __builder.OpenComponent<FluentToolbar>(4);
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<FluentStack>(6);
            __builder2.AddAttribute(7, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<FluentStack>(8);
                __builder3.AddComponentParameter(9, "VerticalAlignment", VerticalAlignment.Bottom);
                __builder3.AddAttribute(10, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<FluentDatePicker>(11);
                    __builder4.AddComponentParameter(12, "Label", "Datum: ");
                    __builder4.AddComponentParameter(13, "Appearance", FluentInputAppearance.Filled);
                    __builder4.AddComponentParameter(14, "Value", Date);
                    // ValueChanged writes Date, and the Date setter starts a report reload, so
                    // picking a day refreshes the grid without any separate event handler.
                    __builder4.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Date = value));
                    // Together with Value and ValueChanged, this expression completes the trio
                    // that two-way binding passes to an input component, naming Date as the bound
                    // property.
                    __builder4.AddComponentParameter(16, "ValueExpression", (Expression<Func<DateTime?>>)(() => Date));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(17, "\r\n            ");

                    __builder4.OpenComponent<FluentSelect<DeviceInfo>>(18);
                    __builder4.AddComponentParameter(19, "Label", "Senzor: ");
                    __builder4.AddComponentParameter(20, "Appearance", Appearance.Outline);
                    // _devices starts empty and is filled in OnInitializedAsync, so the dropdown
                    // has no options until the device list arrives.
                    __builder4.AddComponentParameter(21, "Items", _devices);
                    __builder4.AddComponentParameter(22, "OptionText", (Func<DeviceInfo, string>)(d => d.Name));
                    // The option value is the DevEUI string, so the bound Value is a DevEUI and
                    // not a DeviceInfo; the Name is only display text.
                    __builder4.AddComponentParameter(23, "OptionValue", (Func<DeviceInfo, string>)(d => d.DevEUI));
                    __builder4.AddComponentParameter(24, "Value", SelectedDevice);
                    // Assigning SelectedDevice runs its setter, which reloads the report for the
                    // newly chosen sensor.
                    __builder4.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedDevice = value));
                    __builder4.AddComponentParameter(26, "ValueExpression", (Expression<Func<string>>)(() => SelectedDevice));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(27, "\r\n        ");

                __builder3.OpenComponent<FluentButton>(28);
                __builder3.AddComponentParameter(29, "Appearance", Appearance.Outline);
                __builder3.AddComponentParameter(30, "IconStart", new Icons.Regular.Size20.DocumentPdf().WithColor(Color.Error));
                __builder3.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                // Loading shows progress while a PDF request is in flight; Print also returns
                // early while this flag is set, so repeated clicks do not start a second download.
                __builder3.AddComponentParameter(32, "Loading", _isPdfGenerating);
                __builder3.AddAttribute(33, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddMarkupContent(34, "Štampaj");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(35, "\r\n\r\n");

        __builder.OpenComponent<FluentCard>(36);
        // The height subtracts a fixed 152px from the viewport height, so the card fills the
        // remaining space and scrolls internally through overflow-y: auto.
        __builder.AddComponentParameter(37, "Style", "overflow-y: auto; padding: 0 calc(var(--design-unit)* 5px); height: calc(100vh - 152px);");
        __builder.AddAttribute(38, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<FluentDataGrid<HourlyAverageView>>(39);
            // AsQueryable wraps the in-memory array for the grid; a new array only shows after a
            // re-render, which GetReport requests through StateHasChanged.
            __builder2.AddComponentParameter(40, "Items", _dataSource.AsQueryable());
            __builder2.AddComponentParameter(41, "ResizableColumns", true);
            __builder2.AddComponentParameter(42, "GenerateHeader", GenerateHeaderOption.Sticky);
            // The first column, the hour, is a fixed 120px wide, and the three temperature columns
            // share the remaining width equally.
            __builder2.AddComponentParameter(43, "GridTemplateColumns", "120px 1fr 1fr 1fr");
            // This content is shown whenever _dataSource holds no rows, including when the date
            // has been cleared or the API returned nothing for that day.
            __builder2.AddComponentParameter(44, "EmptyContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<FluentStack>(45);
                __builder3.AddComponentParameter(46, "Orientation", Orientation.Vertical);
                __builder3.AddComponentParameter(47, "HorizontalAlignment", HorizontalAlignment.Center);
                __builder3.AddComponentParameter(48, "Style", "padding: 64px");
                __builder3.AddAttribute(49, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddMarkupContent(50, "<img src=\"images/task_blue-check.png\" alt=\"no-items\" height=\"128\">\r\n                ");
                    __builder4.OpenComponent<FluentLabel>(51);
                    __builder4.AddAttribute(52, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.AddContent(53, "Ne postoje podaci za izabrani datum.");
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(54, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<PropertyColumn<HourlyAverageView, int>>(55);
                __builder3.AddComponentParameter(56, "Property", (Expression<Func<HourlyAverageView, int>>)(x => x.Hour));
                __builder3.AddComponentParameter(57, "Title", "Čas");
                // The "00" format pads the hour to two digits, so hour 7 displays as "07".
                __builder3.AddComponentParameter(58, "Format", "00");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(59, "\r\n            ");

                __builder3.OpenComponent<PropertyColumn<HourlyAverageView, decimal>>(60);
                __builder3.AddComponentParameter(61, "Property", (Expression<Func<HourlyAverageView, decimal>>)(x => x.MinTemperature));
                __builder3.AddComponentParameter(62, "Title", "Min temperatura");
                // The n2 format gives two decimals with group separators, so 21.456 displays as
                // 21.46; the decimal separator follows the current culture.
                __builder3.AddComponentParameter(63, "Format", "n2");
                __builder3.AddComponentParameter(64, "Align", Align.Center);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(65, "\r\n            ");

                __builder3.OpenComponent<PropertyColumn<HourlyAverageView, decimal>>(66);
                __builder3.AddComponentParameter(67, "Property", (Expression<Func<HourlyAverageView, decimal>>)(x => x.AvgTemperature));
                __builder3.AddComponentParameter(68, "Title", "Prosečna temperatura");
                __builder3.AddComponentParameter(69, "Format", "n2");
                __builder3.AddComponentParameter(70, "Align", Align.Center);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(71, "\r\n            ");

                __builder3.OpenComponent<PropertyColumn<HourlyAverageView, decimal>>(72);
                __builder3.AddComponentParameter(73, "Property", (Expression<Func<HourlyAverageView, decimal>>)(x => x.MaxTemperature));
                __builder3.AddComponentParameter(74, "Title", "Max temperatura");
                __builder3.AddComponentParameter(75, "Format", "n2");
                __builder3.AddComponentParameter(76, "Align", Align.Center);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(77, "\r\n\r\n");
        // This style hides overflow on the element with class body-content, which leaves the
        // card's own scrollbar as the only one.
        __builder.AddMarkupContent(78, "<style scoped>\r\n    .body-content {\r\n        overflow-y: hidden !important;\r\n    }\r\n</style>");
    }
}
