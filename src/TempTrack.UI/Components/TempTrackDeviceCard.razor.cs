/*
 * Draws one sensor device as a clickable Fluent UI card by building the Blazor render tree by
 * hand. BuildRenderTree reads the bound DeviceCard and lays out four sections from top to bottom:
 * the name and a stale-data warning, the DevEUI, the temperature and humidity rows with change
 * arrows, and a footer with the last-update text and signal icons. AddIcon is the shared helper
 * that every icon passes through. LastUpdated turns the device timestamp into the footer text. A
 * click anywhere on the card is passed on to the parent through OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Extensions;
using System;
using System.Threading.Tasks;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Helpers;

namespace TempTrack.UI.Components
{
    public class TempTrackDeviceCard : ComponentBase
    {
        /// <summary>
        /// The device whose readings the card shows. EditorRequired makes the Razor tooling warn
        /// when a parent leaves it unset, and the default! initializer only silences the nullable
        /// warning.
        /// </summary>
        [Parameter][EditorRequired]
        public DeviceCard Device { get; set; } = default!;

        /// <summary>
        /// Raised when the wrapper div around the card is clicked, so the parent decides what a
        /// click does.
        /// </summary>
        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// The integer passed with each frame is a sequence number that Blazor's diffing uses to
        /// match frames between renders. Each one is a fixed literal, so a number must not be
        /// derived from loop counters or other runtime values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The handler sits on a plain div rather than on FluentCard, so clicks on any child
            // element bubble up to it.
            builder.AddAttribute(1, "onclick", new Func<Task>(() => OnClick.InvokeAsync()));
            builder.AddAttribute(2, "style", "width: 100%; max-width: 400px; height: 240px");
            builder.OpenComponent<FluentCard>(3);
            builder.AddComponentParameter(4, "Height", "240");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<FluentStack>(6);
                card.AddComponentParameter(7, "Orientation", Orientation.Vertical);
                card.AddAttribute(8, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<FluentStack>(9);
                    body.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<FluentLabel>(11);
                        header.AddComponentParameter(12, "Typo", Typography.H2);
                        header.AddAttribute(13, "ChildContent", (RenderFragment)(name =>
                        {
                            name.AddContent(14, Device.Name);
                        }));
                        header.CloseComponent();
                        header.OpenComponent<FluentSpacer>(16);
                        header.CloseComponent();

                        // Timestamp is nullable, as LastUpdated's HasValue check shows. When it is
                        // null the difference is null and the comparison below is false, so no
                        // warning is drawn. Example: a timestamp 90 minutes old gives 1:30, which
                        // exceeds 1:00 and shows the icon.
                        var sinceUpdate = DateTimeOffset.Now - Device.Timestamp;
                        if (sinceUpdate > TimeSpan.FromHours(1))
                        {
                            AddIcon(header, 17, new Icons.Regular.Size24.WifiWarning(), color: Color.Warning, title: "Senzor je neaktivan više od 1 sat");
                        }
                    }));
                    body.CloseComponent();

                    body.OpenComponent<FluentLabel>(22);
                    body.AddAttribute(23, "ChildContent", (RenderFragment)(devEui =>
                    {
                        devEui.AddContent(24, Device.DevEUI);
                    }));
                    body.CloseComponent();

                    body.OpenComponent<FluentStack>(26);
                    body.AddComponentParameter(27, "VerticalAlignment", VerticalAlignment.Center);
                    body.AddAttribute(28, "ChildContent", (RenderFragment)(temperature =>
                    {
                        temperature.OpenComponent<FluentLabel>(29);
                        temperature.AddComponentParameter(30, "Typo", Typography.HeroTitle);
                        // The whole temperature figure, including its icon, turns red when the
                        // device reports a temperature alert.
                        temperature.AddComponentParameter(31, "Color", Device.TemperatureAlert ? Color.Error : Color.Neutral);
                        temperature.AddAttribute(32, "ChildContent", (RenderFragment)(value =>
                        {
                            AddIcon(value, 33, new Icons.Regular.Size24.Temperature(), slot: "start", style: "vertical-align: middle");
                            value.AddContent(37, " ");
                            value.AddContent(38, Device.Temperature);
                            // Added as markup so the HTML entity renders as a degree sign rather
                            // than as literal text.
                            value.AddMarkupContent(39, "&deg;C");
                        }));
                        temperature.CloseComponent();
                        temperature.OpenComponent<FluentSpacer>(41);
                        temperature.CloseComponent();

                        // A null difference also passes this check because null != 0 is true for
                        // nullable numbers. The label then renders empty and the nested HasValue
                        // test keeps the arrow from appearing.
                        if (Device.TemperatureDiff != 0)
                        {
                            temperature.OpenComponent<FluentLabel>(42);
                            temperature.AddAttribute(43, "ChildContent", (RenderFragment)(diff =>
                            {
                                diff.AddContent(44, Device.TemperatureDiff);
                            }));
                            temperature.CloseComponent();

                            if (Device.TemperatureDiff.HasValue)
                            {
                                // A rise gets a red upward triangle and a fall gets a green
                                // downward one. Zero never reaches this point because of the outer
                                // check.
                                if (Device.TemperatureDiff > 0)
                                    AddIcon(temperature, 45, new Icons.Filled.Size16.Triangle().WithColor(Color.Error), title: "Temperatura u porastu");
                                else
                                    AddIcon(temperature, 50, new Icons.Filled.Size16.TriangleDown().WithColor(Color.Success), title: "Temperatura u opadanju");
                            }
                        }
                    }));
                    body.CloseComponent();

                    body.OpenComponent<FluentStack>(52);
                    body.AddComponentParameter(53, "VerticalAlignment", VerticalAlignment.Center);
                    body.AddAttribute(54, "ChildContent", (RenderFragment)(humidity =>
                    {
                        humidity.OpenComponent<FluentLabel>(55);
                        humidity.AddComponentParameter(56, "Typo", Typography.HeroTitle);
                        humidity.AddComponentParameter(57, "Color", Device.HumidityAlert ? Color.Error : Color.Neutral);
                        humidity.AddAttribute(58, "ChildContent", (RenderFragment)(value =>
                        {
                            AddIcon(value, 59, new Icons.Regular.Size24.Cloud(), slot: "start", style: "vertical-align: middle");
                            value.AddContent(63, " ");
                            value.AddContent(64, Device.Humidity);
                            value.AddMarkupContent(65, " %");
                        }));
                        humidity.CloseComponent();
                        humidity.OpenComponent<FluentSpacer>(67);
                        humidity.CloseComponent();

                        // Unlike the temperature row, this row requires both a value and a
                        // non-zero change, so a missing difference renders nothing at all.
                        if (Device.HumidityDiff.HasValue && Device.HumidityDiff != 0)
                        {
                            humidity.OpenComponent<FluentLabel>(68);
                            humidity.AddAttribute(69, "ChildContent", (RenderFragment)(diff =>
                            {
                                diff.AddContent(70, Device.HumidityDiff);
                            }));
                            humidity.CloseComponent();

                            if (Device.HumidityDiff > 0)
                                AddIcon(humidity, 71, new Icons.Filled.Size16.Triangle().WithColor(Color.Error), title: "Vlažnost vazduha u porastu");
                            else
                                AddIcon(humidity, 76, new Icons.Filled.Size16.TriangleDown().WithColor(Color.Success), title: "Vlažnost vazduha u opadanju");
                        }
                    }));
                    body.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<FluentStack>(78);
                card.AddComponentParameter(79, "Style", "margin-top: 16px;");
                card.AddAttribute(80, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<FluentLabel>(81);
                    footer.AddAttribute(82, "ChildContent", (RenderFragment)(updated =>
                    {
                        updated.AddContent(83, LastUpdated(Device));
                    }));
                    footer.CloseComponent();
                    footer.OpenComponent<FluentSpacer>(85);
                    footer.CloseComponent();
                    // ColorsHelper picks each icon's color from the raw signal value, while the
                    // tooltip shows the unmodified number with its unit.
                    AddIcon(footer, 87, new Icons.Regular.Size20.ArrowSort().WithColor(ColorsHelper.GetRssiColor(Device.Rssi)), title: $"RSSI: {Device.Rssi} dBm");
                    AddIcon(footer, 92, new Icons.Regular.Size20.CellularData1().WithColor(ColorsHelper.GetSnrColor(Device.Snr)), title: $"SNR: {Device.Snr} dB");
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // Emitted after the wrapper div closes, so it is a sibling of the card. It gives every
            // fluent-card under its scope a pointer cursor that signals the card is clickable.
            builder.AddMarkupContent(95, "<style scoped>\r\n    fluent-card {\r\n        cursor: pointer !important;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Builds a FluentIcon at the given sequence number and places its parameters at fixed
        /// offsets from sequence + 1 to sequence + 5. Each offset stays tied to one parameter
        /// whether or not that parameter is passed.
        /// </summary>
        private static void AddIcon(RenderTreeBuilder builder, int sequence, Icon value, Color? color = null, string? title = null, string? slot = null, string? style = null)
        {
            builder.OpenComponent<FluentIcon<Icon>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Value", value);
            // Optional parameters are only added when a value is supplied, so the component keeps
            // its own defaults otherwise.
            if (color.HasValue)
                builder.AddComponentParameter(sequence + 2, "Color", color);
            if (title != null)
                builder.AddComponentParameter(sequence + 3, "Title", title);
            if (slot != null)
                builder.AddComponentParameter(sequence + 4, "Slot", slot);
            if (style != null)
                builder.AddComponentParameter(sequence + 5, "Style", style);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a placeholder when the device has never reported. Otherwise it returns the time
        /// elapsed since the timestamp, formatted by the ToTimeAgo extension.
        /// </summary>
        private string LastUpdated(DeviceCard card)
        {
            if (!card.Timestamp.HasValue)
                return "--";


            // The elapsed time is measured against the local clock at render time, so the text
            // only changes when the card re-renders.
            var time = DateTimeOffset.Now - card.Timestamp!.Value;

            return time.ToTimeAgo();
        }

    }
}
