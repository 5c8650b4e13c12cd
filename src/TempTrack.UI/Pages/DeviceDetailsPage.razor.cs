#pragma warning disable 1591

namespace TempTrack.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using System.Net.Http;
    using System.Net.Http.Json;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using static Microsoft.AspNetCore.Components.Web.RenderMode;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.JSInterop;
    using TempTrack.UI;
    using TempTrack.UI.Layout;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Net.Http.Headers;
    using Microsoft.FluentUI.AspNetCore.Components;
    using Blazored.FluentValidation;
    using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
    using Microsoft.FluentUI.AspNetCore.Components.Icons.Light;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
    using System.Collections;
    using TempTrack.ApiContracts.DTOs;
    using TempTrack.UI.Services;
    using TempTrack.UI.Helpers;
    using TempTrack.UI.Components;
    using Microsoft.AspNetCore.SignalR.Client;
    using ApexCharts;

    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]
    [Microsoft.AspNetCore.Components.RouteAttribute("/device/{deviceId}")]
    public class DeviceDetailsPage : ComponentBase, IAsyncDisposable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Until a load succeeds, only the calibration toolbar renders.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The tab title appears only once a load has succeeded.
            if (_device != null)
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
                __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.AddContent(2, _device.DeviceCard.Name);
                }
                ));
                __builder.CloseComponent();
            }
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(3);
            // Only users in the ResponsibleUser role see the calibration toolbar.
            __builder.AddComponentParameter(4, "Roles", "ResponsibleUser");
            __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentToolbar>(6);
                __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(8);
                    __builder3.AddComponentParameter(9, "Appearance", Microsoft.FluentUI.AspNetCore.Components.Appearance.Accent);
                    __builder3.AddComponentParameter(10, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size24.Beaker());
                    __builder3.AddComponentParameter(11, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenCalibrationDialog));
                    __builder3.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(13, "\r\n            Kalibracija\r\n        ");
                    }
                    ));
                    // Until the device has loaded, and after its load failed, there is nothing to calibrate.
                    __builder3.AddComponentParameter(187, "Disabled", _device == null);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            // Last100 and the chart data properties dereference _device, so they may only be read
            // inside this block.
            if (_device != null)
            {
                __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGrid>(14);
                __builder.AddComponentParameter(15, "Justify", Microsoft.FluentUI.AspNetCore.Components.JustifyContent.Center);
                __builder.AddComponentParameter(16, "Style", "margin-top: 16px");
                __builder.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(18);
                    __builder2.AddComponentParameter(19, "sm", 12);
                    __builder2.AddComponentParameter(20, "md", 4);
                    __builder2.AddComponentParameter(21, "lg", 2);
                    // The picture is hidden on small screens.
                    __builder2.AddComponentParameter(22, "HiddenWhen", Microsoft.FluentUI.AspNetCore.Components.GridItemHidden.SmAndDown);
                    __builder2.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(24);
                        __builder3.AddComponentParameter(25, "Height", "240");
                        __builder3.AddComponentParameter(26, "Style", "height: 240px !important;");
                        __builder3.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(28, "img");
                            // A device without an image falls back to the placeholder file in the
                            // same folder.
                            __builder4.AddAttribute(29, "src", "images/" + (_device.DeviceCard.Image ?? "image_placeholder.png"));
                            __builder4.AddAttribute(30, "alt", _device.DeviceCard.Name);
                            __builder4.AddAttribute(31, "style", "width: 100%; object-fit: contain; height: 150px");
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(32, "\r\n        ");
                    __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(33);
                    __builder2.AddComponentParameter(34, "sm", 12);
                    __builder2.AddComponentParameter(35, "md", 8);
                    __builder2.AddComponentParameter(36, "lg", 10);
                    __builder2.AddComponentParameter(37, "Style", "width: 100%");
                    __builder2.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<TempTrack.UI.Components.TempTrackDeviceCard>(39);
                        __builder3.AddComponentParameter(40, "Device", _device.DeviceCard);
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(41, "\r\n        ");
                    __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(42);
                    __builder2.AddComponentParameter(43, "md", 12);
                    __builder2.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGrid>(45);
                        __builder3.AddComponentParameter(46, "Justify", Microsoft.FluentUI.AspNetCore.Components.JustifyContent.Center);
                        __builder3.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(48);
                            __builder4.AddComponentParameter(49, "md", 6);
                            __builder4.AddComponentParameter(50, "lg", 3);
                            __builder4.AddComponentParameter(51, "sm", 12);
                            __builder4.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(53);
                                __builder5.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    // The placeholder sits above the chart instead of replacing
                                    // it. The chart must render for OnRendered to fire, so moving
                                    // it into an else branch would leave the placeholder up for
                                    // good.
                                    if (!_chartsReady[0])
                                    {
                                        __builder6.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(55);
                                        __builder6.AddComponentParameter(56, "Orientation", Microsoft.FluentUI.AspNetCore.Components.Orientation.Vertical);
                                        __builder6.AddComponentParameter(57, "VerticalAlignment", Microsoft.FluentUI.AspNetCore.Components.VerticalAlignment.Center);
                                        __builder6.AddComponentParameter(58, "HorizontalAlignment", Microsoft.FluentUI.AspNetCore.Components.HorizontalAlignment.Center);
                                        __builder6.AddAttribute(59, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.AddMarkupContent(60, "\r\n                                Priprema dijagrama u toku...\r\n                            ");
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    // _chartsReady slots 0 to 3 are temperature, humidity, min-max
                                    // temperature and min-max humidity. _chartOptions and
                                    // _minMaxChartOptions use 0 for temperature and 1 for
                                    // humidity.
                                    __builder6.OpenComponent<ApexCharts.ApexChart<DeviceDetailsPage.ChartData>>(61);
                                    __builder6.AddComponentParameter(62, "Title", "Temperatura");
                                    __builder6.AddComponentParameter(63, "XAxisType", ApexCharts.XAxisType.Datetime);
                                    __builder6.AddComponentParameter(64, "Options", _chartOptions[0]);
                                    // The EventCallback re-renders this page after setting the
                                    // flag, which removes the placeholder.
                                    __builder6.AddComponentParameter(65, "OnRendered", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _chartsReady[0] = true));
                                    __builder6.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<ApexCharts.ApexPointSeries<DeviceDetailsPage.ChartData>>(67);
                                        __builder7.AddComponentParameter(68, "Name", "Temperatura [°C]");
                                        __builder7.AddComponentParameter(69, "SeriesType", ApexCharts.SeriesType.Bubble);
                                        __builder7.AddComponentParameter(70, "XValue", (System.Func<DeviceDetailsPage.ChartData, System.Object>)((DeviceDetailsPage.ChartData data) => data.Timestamp));
                                        __builder7.AddComponentParameter(71, "YValue", (System.Func<DeviceDetailsPage.ChartData, System.Decimal?>)((DeviceDetailsPage.ChartData data) => data.Value));
                                        // The property is evaluated again on every render, so each
                                        // timer tick rebuilds the seven-day list.
                                        __builder7.AddComponentParameter(72, "Items", DailyTemperatures);
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    // Kept so the downlink handler can reset this chart's series.
                                    __builder6.AddComponentReferenceCapture(73, (__value) => {
                                        _temperatureChart = (ApexChart<ChartData>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(74, "\r\n                ");
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(75);
                            __builder4.AddComponentParameter(76, "md", 6);
                            __builder4.AddComponentParameter(77, "lg", 3);
                            __builder4.AddComponentParameter(78, "sm", 12);
                            __builder4.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(80);
                                __builder5.AddAttribute(81, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    if (!_chartsReady[1])
                                    {
                                        __builder6.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(82);
                                        __builder6.AddComponentParameter(83, "Orientation", Microsoft.FluentUI.AspNetCore.Components.Orientation.Vertical);
                                        __builder6.AddComponentParameter(84, "VerticalAlignment", Microsoft.FluentUI.AspNetCore.Components.VerticalAlignment.Center);
                                        __builder6.AddComponentParameter(85, "HorizontalAlignment", Microsoft.FluentUI.AspNetCore.Components.HorizontalAlignment.Center);
                                        __builder6.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.AddMarkupContent(87, "\r\n                                Priprema dijagrama u toku...\r\n                            ");
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    __builder6.OpenComponent<ApexCharts.ApexChart<DeviceDetailsPage.ChartData>>(88);
                                    __builder6.AddComponentParameter(89, "Title", "Vlažnost vazduha");
                                    __builder6.AddComponentParameter(90, "XAxisType", ApexCharts.XAxisType.Datetime);
                                    __builder6.AddComponentParameter(91, "Options", _chartOptions[1]);
                                    __builder6.AddComponentParameter(92, "OnRendered", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _chartsReady[1] = true));
                                    __builder6.AddAttribute(93, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<ApexCharts.ApexPointSeries<DeviceDetailsPage.ChartData>>(94);
                                        __builder7.AddComponentParameter(95, "Name", "Vlažnost vazduha [%]");
                                        __builder7.AddComponentParameter(96, "SeriesType", ApexCharts.SeriesType.Bubble);
                                        __builder7.AddComponentParameter(97, "XValue", (System.Func<DeviceDetailsPage.ChartData, System.Object>)((DeviceDetailsPage.ChartData data) => data.Timestamp));
                                        __builder7.AddComponentParameter(98, "YValue", (System.Func<DeviceDetailsPage.ChartData, System.Decimal?>)((DeviceDetailsPage.ChartData data) => data.Value));
                                        __builder7.AddComponentParameter(99, "Items", DailyHumidity);
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.AddComponentReferenceCapture(100, (__value) => {
                                        _humidityChart = (ApexChart<ChartData>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(101, "\r\n                ");
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(102);
                            __builder4.AddComponentParameter(103, "md", 6);
                            __builder4.AddComponentParameter(104, "lg", 3);
                            __builder4.AddComponentParameter(105, "sm", 12);
                            __builder4.AddAttribute(106, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(107);
                                __builder5.AddAttribute(108, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    if (!_chartsReady[2])
                                    {
                                        __builder6.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(109);
                                        __builder6.AddComponentParameter(110, "Orientation", Microsoft.FluentUI.AspNetCore.Components.Orientation.Vertical);
                                        __builder6.AddComponentParameter(111, "VerticalAlignment", Microsoft.FluentUI.AspNetCore.Components.VerticalAlignment.Center);
                                        __builder6.AddComponentParameter(112, "HorizontalAlignment", Microsoft.FluentUI.AspNetCore.Components.HorizontalAlignment.Center);
                                        __builder6.AddAttribute(113, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.AddMarkupContent(114, "\r\n                                Priprema dijagrama u toku...\r\n                            ");
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    __builder6.OpenComponent<ApexCharts.ApexChart<DeviceDetailsPage.MinMaxChartData>>(115);
                                    __builder6.AddComponentParameter(116, "Title", "Min - Max temperatura");
                                    // Category axis; the labels are the two-digit day strings from
                                    // MinMaxTemperatures, already in day order.
                                    __builder6.AddComponentParameter(117, "XAxisType", ApexCharts.XAxisType.Category);
                                    __builder6.AddComponentParameter(118, "OnRendered", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _chartsReady[2] = true));
                                    // No threshold band here, unlike the two time charts.
                                    __builder6.AddComponentParameter(119, "Options", _minMaxChartOptions[0]);
                                    __builder6.AddAttribute(120, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<ApexCharts.ApexRangeSeries<DeviceDetailsPage.MinMaxChartData>>(121);
                                        __builder7.AddComponentParameter(122, "Items", MinMaxTemperatures);
                                        __builder7.AddComponentParameter(123, "XValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Object>)((DeviceDetailsPage.MinMaxChartData data) => data.Day));
                                        __builder7.AddComponentParameter(124, "YMinValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Decimal>)((DeviceDetailsPage.MinMaxChartData data) => data.Min));
                                        __builder7.AddComponentParameter(125, "YMaxValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Decimal>)((DeviceDetailsPage.MinMaxChartData data) => data.Max));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.AddComponentReferenceCapture(126, (__value) => {
                                        _minMaxTemperatureChart = (ApexChart<MinMaxChartData>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(127, "\r\n                ");
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(128);
                            __builder4.AddComponentParameter(129, "md", 6);
                            __builder4.AddComponentParameter(130, "lg", 3);
                            __builder4.AddComponentParameter(131, "sm", 12);
                            __builder4.AddAttribute(132, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(133);
                                __builder5.AddAttribute(134, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    if (!_chartsReady[3])
                                    {
                                        __builder6.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentStack>(135);
                                        __builder6.AddComponentParameter(136, "Orientation", Microsoft.FluentUI.AspNetCore.Components.Orientation.Vertical);
                                        __builder6.AddComponentParameter(137, "VerticalAlignment", Microsoft.FluentUI.AspNetCore.Components.VerticalAlignment.Center);
                                        __builder6.AddComponentParameter(138, "HorizontalAlignment", Microsoft.FluentUI.AspNetCore.Components.HorizontalAlignment.Center);
                                        __builder6.AddAttribute(139, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.AddMarkupContent(140, "\r\n                                Priprema dijagrama u toku...\r\n                            ");
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    __builder6.OpenComponent<ApexCharts.ApexChart<DeviceDetailsPage.MinMaxChartData>>(141);
                                    __builder6.AddComponentParameter(142, "Title", "Min - Max vlažnost");
                                    __builder6.AddComponentParameter(143, "XAxisType", ApexCharts.XAxisType.Category);
                                    __builder6.AddComponentParameter(144, "OnRendered", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _chartsReady[3] = true));
                                    __builder6.AddComponentParameter(145, "Options", _minMaxChartOptions[1]);
                                    __builder6.AddAttribute(146, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<ApexCharts.ApexRangeSeries<DeviceDetailsPage.MinMaxChartData>>(147);
                                        __builder7.AddComponentParameter(148, "Items", MinMaxHumidity);
                                        __builder7.AddComponentParameter(149, "XValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Object>)((DeviceDetailsPage.MinMaxChartData data) => data.Day));
                                        __builder7.AddComponentParameter(150, "YMinValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Decimal>)((DeviceDetailsPage.MinMaxChartData data) => data.Min));
                                        __builder7.AddComponentParameter(151, "YMaxValue", (System.Func<DeviceDetailsPage.MinMaxChartData, System.Decimal>)((DeviceDetailsPage.MinMaxChartData data) => data.Max));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.AddComponentReferenceCapture(152, (__value) => {
                                        _minMaxHumidityChart = (ApexChart<MinMaxChartData>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(153, "\r\n        ");
                    __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentGridItem>(154);
                    __builder2.AddComponentParameter(155, "md", 12);
                    // The readings table is hidden on small screens; the charts remain.
                    __builder2.AddComponentParameter(156, "HiddenWhen", Microsoft.FluentUI.AspNetCore.Components.GridItemHidden.SmAndDown);
                    __builder2.AddAttribute(157, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentCard>(158);
                        __builder3.AddAttribute(159, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDataGrid<SensorValues>>(160);
                            // Newest first and at most 100 rows, so with 10 per page the paginator
                            // shows at most 10 pages.
                            __builder4.AddComponentParameter(161, "Items", Last100);
                            // The grid and the paginator must share this one state object; with
                            // separate instances the pager would not drive the grid.
                            __builder4.AddComponentParameter(162, "Pagination", _pagination);
                            __builder4.AddAttribute(163, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.PropertyColumn<SensorValues, DateTimeOffset>>(164);
                                __builder5.AddComponentParameter(165, "Property", (System.Linq.Expressions.Expression<System.Func<SensorValues, DateTimeOffset>>)(x => x.Timestamp));
                                __builder5.AddComponentParameter(166, "Title", "Vreme");
                                // The timestamp is formatted in the offset it carries, while the
                                // charts convert to the local clock.
                                __builder5.AddComponentParameter(167, "Format", "dd.MM.yy HH:mm");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(168, "\r\n                    ");
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.PropertyColumn<SensorValues, decimal>>(169);
                                __builder5.AddComponentParameter(170, "Property", (System.Linq.Expressions.Expression<System.Func<SensorValues, decimal>>)(x => x.CalibratedTemperature));
                                __builder5.AddComponentParameter(171, "Title", "Temperatura");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(172, "\r\n                    ");
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.PropertyColumn<SensorValues, decimal>>(173);
                                __builder5.AddComponentParameter(174, "Property", (System.Linq.Expressions.Expression<System.Func<SensorValues, decimal>>)(x => x.Humidity));
                                __builder5.AddComponentParameter(175, "Title", "Vlažnost vazduha");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(176, "\r\n                    ");
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.PropertyColumn<SensorValues, int>>(177);
                                __builder5.AddComponentParameter(178, "Property", (System.Linq.Expressions.Expression<System.Func<SensorValues, int>>)(x => x.RSSI));
                                __builder5.AddComponentParameter(179, "Title", "RSSI");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(180, "\r\n                    ");
                                __builder5.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.PropertyColumn<SensorValues, decimal>>(181);
                                __builder5.AddComponentParameter(182, "Property", (System.Linq.Expressions.Expression<System.Func<SensorValues, decimal>>)(x => x.SNR));
                                __builder5.AddComponentParameter(183, "Title", "SNR");
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(184, "\r\n                ");
                            __builder4.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentPaginator>(185);
                            __builder4.AddComponentParameter(186, "State", _pagination);
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
        }
        #pragma warning restore 1998

    /// <summary>
    /// The route value passed to GetSensorDetails. When it changes, OnParametersSetAsync runs
    /// again, reloads and rebuilds the chart options.
    /// </summary>
    [Parameter]
    public string DeviceId { get; set; }

    [Inject]
    private IHubConnectionFactory HubConnectionFactory { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private ApiClient ApiClient { get; set; }

    /// <summary>
    /// Ten rows per page of the up to 100 in Last100.
    /// </summary>
    private readonly PaginationState _pagination = new PaginationState
    {
        ItemsPerPage = 10
    };

    /// <summary>
    /// Ticks every second from OnInitializedAsync until DisposeAsync.
    /// </summary>
    private System.Threading.Timer _timer;
    private HubConnection _hubConnection;
    /// <summary>
    /// Set by the reference captures during render, and null until the charts have rendered. The
    /// downlink handler calls into all four.
    /// </summary>
    private ApexChart<ChartData> _temperatureChart;
    private ApexChart<ChartData> _humidityChart;
    private ApexChart<MinMaxChartData> _minMaxTemperatureChart;
    private ApexChart<MinMaxChartData> _minMaxHumidityChart;
    /// <summary>
    /// Set once per chart by OnRendered and never cleared, so each placeholder shows only before
    /// its chart's first render.
    /// </summary>
    private readonly bool[] _chartsReady = new bool[4];
    /// <summary>
    /// Filled in OnParametersSetAsync after a successful load. Entries are null before that, when
    /// no chart is rendered.
    /// </summary>
    private readonly ApexChartOptions<ChartData>[] _chartOptions = new ApexChartOptions<ChartData>[2];
    private readonly ApexChartOptions<MinMaxChartData>[] _minMaxChartOptions = new ApexChartOptions<MinMaxChartData>[2];

    /// <summary>
    /// The timer fires at once and then every 1000 ms. Each tick re-renders, so the clock-based
    /// windows in the chart data move with the time of day.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _timer = new System.Threading.Timer(TimerCallback, null, 0, 1000);
        _hubConnection = HubConnectionFactory.GetHubConnection();

        // Registered before StartAsync so the handler is in place once the connection is live.
        // Messages naming another DevEUI are ignored.
        _hubConnection.On<string>("downlinkReceived", async dev =>
        {
            if (_device?.DeviceCard.DevEUI == dev)
            {
                // Reload comes first so the chart resets below read the new values through the
                // data properties.
                await Reload();
                // Each chart is reset so it redraws from the reloaded values. The card and the
                // grid follow from StateHasChanged below.
                await _temperatureChart.ResetSeriesAsync(true, false);
                await _humidityChart.ResetSeriesAsync(true, false);
                await _minMaxTemperatureChart.ResetSeriesAsync(true, false);
                await _minMaxHumidityChart.ResetSeriesAsync(true, false);
                StateHasChanged();
            }
        });

        // Awaited here, so a failed start surfaces as an exception from OnInitializedAsync.
        await _hubConnection.StartAsync();
    }

    private SensorDetails _device;

    /// <summary>
    /// Runs after OnInitializedAsync and again whenever the route parameters are set anew, such as
    /// moving to another device. Chart options are built here because their bands depend on the
    /// loaded device's thresholds.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await Reload();

        // The load failed with nothing loaded before. The options stay unset, and nothing that
        // reads them is rendered.
        if (_device == null)
        {
            return;
        }

        // Temperature chart: smooth line, tooltip time shown as HH:mm, and a shaded band for the
        // device's thresholds.
        _chartOptions[0] = new ApexChartOptions<ChartData>
        {
            Chart = new ApexCharts.Chart
            {
                FontFamily = "var(--body-font)"
            },
            Theme = new ApexCharts.Theme
            {
                Palette = ApexCharts.PaletteType.Palette2
            },
            Stroke = new ApexCharts.Stroke
            {
                Curve = ApexCharts.Curve.Smooth
            },
            Annotations = new ApexCharts.Annotations
            {
                Yaxis = new List<ApexCharts.AnnotationsYAxis>
                {
                    new ApexCharts.AnnotationsYAxis
                    {
                        // The band runs from the minimum to the maximum temperature threshold on
                        // the device card.
                        Y = _device.DeviceCard.MinTemperature,
                        Y2 = _device.DeviceCard.MaxTemperature
                    }
                }
            },
            Tooltip = new ApexCharts.Tooltip
            {
                X = new ApexCharts.TooltipX
                {
                    Format = "HH:mm"
                }
            }
        };
        
        _chartOptions[1] = new ApexChartOptions<ChartData>
        {
            Chart = new ApexCharts.Chart
            {
                FontFamily = "var(--body-font)"
            },
            Theme = new ApexCharts.Theme
            {
                Palette = ApexCharts.PaletteType.Palette2
            },
            Stroke = new ApexCharts.Stroke
            {
                Curve = ApexCharts.Curve.Smooth
            },
            Annotations = new ApexCharts.Annotations
            {
                Yaxis = new List<ApexCharts.AnnotationsYAxis>
                {
                    new ApexCharts.AnnotationsYAxis
                    {
                        // Same band for humidity, from MinHumidity to MaxHumidity.
                        Y = _device.DeviceCard.MinHumidity,
                        Y2 = _device.DeviceCard.MaxHumidity
                    }
                }
            },
            Tooltip = new ApexCharts.Tooltip
            {
                X = new ApexCharts.TooltipX
                {
                    Format = "HH:mm"
                }
            }
        };
        
        // The min-max charts get only font and palette, with no band.
        _minMaxChartOptions[0] = new ApexChartOptions<MinMaxChartData>
        {
            Chart = new ApexCharts.Chart
            {
                FontFamily = "var(--body-font)"
            },
            Theme = new ApexCharts.Theme
            {
                Palette = ApexCharts.PaletteType.Palette2
            }
        };
        
        _minMaxChartOptions[1] = new ApexChartOptions<MinMaxChartData>
        {
            Chart = new ApexCharts.Chart
            {
                FontFamily = "var(--body-font)"
            },
            Theme = new ApexCharts.Theme
            {
                Palette = ApexCharts.PaletteType.Palette2
            }
        };
    }

    /// <summary>
    /// Any exception becomes an error toast and leaves _device as it was. On the first load that is
    /// null; after that, the previously loaded data stays on screen.
    /// </summary>
    private async Task Reload()
    {
        try
        {
            _device = await ApiClient.GetSensorDetails(DeviceId);
        }
        catch
        {
            ToastService.ShowError("Neuspešno učitavanje podataka");
        }
    }

    /// <summary>
    /// Re-renders only; the timer never refetches data.
    /// </summary>
    private void TimerCallback(object state)
    {
        StateHasChanged();
    }

    /// <summary>
    /// The hub connection may be unset if initialization stopped before assigning it. Disposing it
    /// stops the downlink handler from running after the page is gone.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }

        await _timer.DisposeAsync();
    }

    /// <summary>
    /// Opens the calibration dialog for the loaded device, passing a DeviceEditModel with only
    /// DevEUI set. Its other fields hold their defaults, such as Calibration 0 and IsActive false.
    /// The button is disabled while _device is null.
    /// </summary>
    private async Task OpenCalibrationDialog()
    {
        var parameters = new DialogParameters
        {
            Title = "Kalibracija senzora",
            Width = "300px"
        };
        var dialogReference =
            await DialogService.ShowDialogAsync<CalibrationDialog>(
                new DeviceEditModel { DevEUI = _device.DeviceCard.DevEUI },
                parameters);

        // A cancelled dialog shows no toast.
        if (!(await dialogReference.Result).Cancelled)
        {
            ToastService.ShowSuccess("Kalibracija uspešno sačuvana.");
        }
    }
    
    /// <summary>
    /// The time charts plot DateTime, not DateTimeOffset, on their x axis.
    /// </summary>
    public record ChartData(DateTime Timestamp, decimal Value);

    /// <summary>
    /// Day is the two-digit day of month used as the category label.
    /// </summary>
    public record MinMaxChartData(string Day, decimal Min, decimal Max);

    /// <summary>
    /// AsQueryable over the in-memory list lets the grid page it without a server call. Ordering
    /// DateTimeOffset values compares instants, so readings with mixed offsets still sort by real
    /// time.
    /// </summary>
    private IQueryable<SensorValues> Last100 =>
        _device.Values
            .OrderByDescending(x => x.Timestamp)
            .Take(100)
            .AsQueryable();

    /// <summary>
    /// The window starts at local midnight seven days back and includes today: if today is the
    /// 10th, it takes readings from the 3rd at 00:00 local time onward. The comparison is by
    /// instant, so the stored offset does not matter here. For plotting, .DateTime drops the offset
    /// and has Kind Unspecified, which ToLocalTime treats as UTC. A reading at 10:00+00:00
    /// therefore plots at 12:00 on a UTC+2 machine.
    /// </summary>
    private IQueryable<ChartData> DailyTemperatures =>
        _device.Values.Where(x=>x.Timestamp>=new DateTimeOffset(DateTime.Today).AddDays(-7))
            .Select(x => new ChartData(x.Timestamp.DateTime.ToLocalTime(), x.CalibratedTemperature))
            .AsQueryable();
    
    /// <summary>
    /// Same window and time conversion as DailyTemperatures, with humidity as the value.
    /// </summary>
    private IQueryable<ChartData> DailyHumidity =>
        _device.Values.Where(x=>x.Timestamp>=new DateTimeOffset(DateTime.Today).AddDays(-7))
            .Select(x => new ChartData(x.Timestamp.DateTime.ToLocalTime(), x.Humidity))
            .AsQueryable();

    /// <summary>
    /// Current month by the local clock, using the stored Year, Month and Day rather than
    /// Timestamp. Each day yields one bar from its lowest to its highest calibrated temperature:
    /// readings of 18.2, 21.5 and 19.0 on day 3 give ("03", 18.2, 21.5). The two-digit label keeps
    /// the text sort in day order, putting "09" before "10", where "9" would sort after "10". On
    /// the first of a month only that day appears.
    /// </summary>
    private IQueryable<MinMaxChartData> MinMaxTemperatures =>
        _device.Values
            .Where(x => x.Year == DateTime.Now.Year && x.Month == DateTime.Now.Month)
            .GroupBy(x => x.Day)
            .Select(x => new MinMaxChartData($"{x.Key:00}", x.Min(values => values.CalibratedTemperature),
                x.Max(values => values.CalibratedTemperature)))
            .OrderBy(x=>x.Day)
            .AsQueryable();
    
    /// <summary>
    /// Same grouping and ordering as MinMaxTemperatures, over humidity.
    /// </summary>
    private IQueryable<MinMaxChartData> MinMaxHumidity =>
        _device.Values
            .Where(x => x.Year == DateTime.Now.Year && x.Month == DateTime.Now.Month)
            .GroupBy(x => x.Day)
            .Select(x => new MinMaxChartData($"{x.Key:00}", x.Min(values => values.Humidity),
                x.Max(values => values.Humidity)))
            .OrderBy(x=>x.Day)
            .AsQueryable();
    }
}
#pragma warning restore 1591
