/*
 * Shows the device list to users in the Admin or ResponsibleUser role as a paged grid, built
 * directly with RenderTreeBuilder. OnInitializedAsync fetches every device through ApiClient into
 * _devices. Until that succeeds, only the page title and the scoped styles are rendered.
 * BuildRenderTree nests RenderGrid, which nests RenderColumns, and each fragment numbers its own
 * frames from fixed literals. Clicking a DevEUI link or an edit button opens DeviceEditDialog
 * through OpenDetails, and a result that is not cancelled reloads the whole list.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Components;
using TempTrack.UI.Services;
using static TempTrack.UI.Components.DeviceEditDialog;

namespace TempTrack.UI.Pages;

[Authorize(Roles = "Admin,ResponsibleUser")]
[Route("/devices")]
public class DevicesPage : ComponentBase
{
    /// <summary>
    /// Null until the first successful load, and it decides whether the card and grid are rendered
    /// at all.
    /// </summary>
    IEnumerable<DeviceInfo>? _devices;

    /// <summary>
    /// One instance is shared by the grid and the paginator, so page changes made in the paginator
    /// decide which ten rows the grid shows.
    /// </summary>
    readonly PaginationState _pagination = new() { ItemsPerPage = 10 };

    /// <summary>
    /// Emitted on every render, even when no devices are loaded; the 64px row height fits the 50px
    /// round device images.
    /// </summary>
    const string PageStyles =
        "<style scoped>\n" +
        "    .device-image {\n" +
        "        width: 50px;\n" +
        "        height: 50px;\n" +
        "        border-radius: 50%;\n" +
        "    }\n" +
        "    \n" +
        "    fluent-data-grid-row {\n" +
        "        height: 64px !important;\n" +
        "        align-items: center;\n" +
        "    }\n" +
        "\n" +
        "    fluent-card {\n" +
        "        overflow-x: auto;\n" +
        "    }\n" +
        "</style>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Senzori | TempTrack Pro")));
        builder.CloseComponent();

        if (_devices != null)
        {
            builder.OpenComponent<FluentCard>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderGrid);
            builder.CloseComponent();
        }

        builder.AddMarkupContent(4, PageStyles);
    }

    void RenderGrid(RenderTreeBuilder card)
    {
        card.OpenComponent<FluentDataGrid<DeviceInfo>>(0);
        // The null-forgiving operator holds because RenderGrid is only attached when _devices is
        // not null; AsQueryable wraps the list for the grid's Items parameter.
        card.AddComponentParameter(1, "Items", _devices!.AsQueryable());
        card.AddComponentParameter(2, "Pagination", _pagination);
        // Six track widths, one per column in RenderColumns order: image, DevEUI, name (which
        // takes the remaining space), calibration, active state and edit button.
        card.AddComponentParameter(3, "GridTemplateColumns", "128px 220px 1fr 196px 64px 64px");
        card.AddAttribute(4, "ChildContent", (RenderFragment)RenderColumns);
        card.CloseComponent();

        card.OpenComponent<FluentPaginator>(5);
        card.AddComponentParameter(6, "State", _pagination);
        card.CloseComponent();
    }

    void RenderColumns(RenderTreeBuilder grid)
    {
        grid.OpenComponent<TemplateColumn<DeviceInfo>>(0);
        grid.AddAttribute(1, "ChildContent", (RenderFragment<DeviceInfo>)(device => cell =>
        {
            cell.OpenElement(0, "img");
            // A device without an image falls back to the placeholder; for example, Image "a.png"
            // gives the src "/images/a.png".
            cell.AddAttribute(1, "src", "/images/" + (device.Image ?? "image_placeholder.png"));
            cell.AddAttribute(2, "alt", device.Name);
            cell.AddAttribute(3, "class", "device-image");
            cell.CloseElement();
        }));
        grid.CloseComponent();

        grid.OpenComponent<TemplateColumn<DeviceInfo>>(2);
        grid.AddComponentParameter(3, "Title", "DevEUI");
        grid.AddAttribute(4, "ChildContent", (RenderFragment<DeviceInfo>)(device => cell =>
        {
            cell.OpenComponent<FluentAnchor>(0);
            // Both this link and the edit button in the last column call OpenDetails with the same
            // row's device.
            cell.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create(this, () => OpenDetails(device)));
            cell.AddComponentParameter(2, "Appearance", Appearance.Hypertext);
            cell.AddComponentParameter(3, "Style", "text-decoration: underline; color: var(--accent-fill-rest); font-weight: bold; cursor: pointer");
            cell.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, device.DevEUI)));
            cell.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<PropertyColumn<DeviceInfo, string>>(5);
        grid.AddComponentParameter(6, "Title", "Naziv");
        grid.AddComponentParameter(7, "Property", (Expression<Func<DeviceInfo, string>>)(device => device.Name));
        grid.CloseComponent();

        grid.OpenComponent<TemplateColumn<DeviceInfo>>(8);
        grid.AddComponentParameter(9, "Title", "Faktor kalibracije");
        grid.AddComponentParameter(10, "Align", Align.Center);
        grid.AddAttribute(11, "ChildContent", (RenderFragment<DeviceInfo>)(device => cell =>
        {
            cell.OpenComponent<FluentLabel>(0);
            cell.AddComponentParameter(1, "Alignment", HorizontalAlignment.Center);
            cell.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
                text.AddContent(0, device.Calibration == decimal.Zero ? string.Empty : (object)device.Calibration)));
            cell.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<TemplateColumn<DeviceInfo>>(12);
        grid.AddAttribute(13, "ChildContent", (RenderFragment<DeviceInfo>)(device => cell =>
        {
            // Active devices get an eye icon in the accent color, and inactive ones a crossed-out
            // eye in the error color.
            Icon icon = device.IsActive
                ? new Icons.Regular.Size24.Eye().WithColor(Color.Accent)
                : new Icons.Regular.Size24.EyeOff().WithColor(Color.Error);

            cell.OpenComponent<FluentIcon<Icon>>(0);
            cell.AddComponentParameter(1, "Value", icon);
            cell.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<TemplateColumn<DeviceInfo>>(14);
        grid.AddAttribute(15, "ChildContent", (RenderFragment<DeviceInfo>)(device => cell =>
        {
            cell.OpenComponent<FluentButton>(0);
            cell.AddComponentParameter(1, "IconStart", new Icons.Regular.Size20.Edit());
            cell.AddComponentParameter(2, "Appearance", Appearance.Stealth);
            cell.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDetails(device)));
            cell.CloseComponent();
        }));
        grid.CloseComponent();
    }

    /// <summary>
    /// Also called again after a saved edit to refetch the full list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _devices = await ApiClient.GetAllDevices();
        }
        catch (Exception e)
        {
            // On failure _devices keeps its previous value: null on the first load, so no grid
            // appears, or the last loaded list on a reload.
            ToastService.ShowError("Neuspešno učitavanje podataka");
        }
    }

    async Task OpenDetails(DeviceInfo deviceInfo)
    {
        // The device is passed as the panel's data, and both default actions are removed from the
        // panel options.
        var dialog = await DialogService.ShowPanelAsync<DeviceEditDialog>(deviceInfo, new()
        {
            Title = "Podešavanje uređaja",
            PrimaryAction = null,
            SecondaryAction = null,
            Width = "400px",
        });

        // Waits until the panel closes, and any result that is not cancelled triggers a full
        // reload; because the handler was created with this component as receiver, the page
        // re-renders after it completes.
        var result = await dialog.Result;
        if (!result.Cancelled)
            await OnInitializedAsync();
    }

    /// <summary>
    /// Injected services are set by the framework before OnInitializedAsync runs.
    /// </summary>
    [Inject]
    IDialogService DialogService { get; set; }

    [Inject]
    IToastService ToastService { get; set; }

    [Inject]
    ApiClient ApiClient { get; set; }
}
