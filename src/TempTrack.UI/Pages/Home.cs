/*
 * Shows devices as a wrapping list of cards sorted by name, or an illustration with a message when
 * there are none. Initialization loads the cards through ApiClient. It then starts a one-second
 * timer that only re-renders, and opens a SignalR connection whose "downlinkReceived" messages
 * trigger a full reload. Clicking a card navigates to that device's page by its DevEUI.
 * DisposeAsync releases the connection and the timer.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Components;
using TempTrack.UI.Helpers;
using TempTrack.UI.Services;
using Microsoft.Extensions.Configuration;

namespace TempTrack.UI.Pages;


[Authorize]
[Route("/")]
public class Home : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Deferred, sorted sequence set by Reload; null until a load succeeds, and left unchanged when
    /// a load fails.
    /// </summary>
    private IEnumerable<DeviceCard> _cards;
    /// <summary>
    /// Both are created in OnInitializedAsync; DisposeAsync checks them for null because disposal
    /// can come before they exist.
    /// </summary>
    private HubConnection _hubConnection;
    private Timer _timer;

    [Inject]
    private IHubConnectionFactory HubConnectionFactory { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private ApiClient ApiClient { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Home")));
        builder.CloseComponent();

        // Null and empty both show the empty state; the early return keeps the card list out of
        // the tree.
        if (_cards == null || !_cards.Any())
        {
            builder.OpenComponent<FluentStack>(3);
            builder.AddComponentParameter(4, "Orientation", Orientation.Vertical);
            builder.AddComponentParameter(5, "VerticalAlignment", VerticalAlignment.Center);
            builder.AddComponentParameter(6, "HorizontalAlignment", HorizontalAlignment.Center);
            builder.AddComponentParameter(7, "VerticalGap", 48);
            builder.AddComponentParameter(8, "Style", "height: 100%");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(empty =>
            {
                empty.AddMarkupContent(10, "<img src=\"images/error-illu.png\" alt=\"no-items\" style=\"width: 100%; max-width: 600px\">");
                empty.OpenComponent<FluentLabel>(11);
                empty.AddComponentParameter(12, "Typo", Typography.Header);
                empty.AddAttribute(13, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(14, "Nema očitanih podataka sa senzora")));
                empty.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<FluentStack>(15);
        builder.AddComponentParameter(16, "Wrap", true);
        builder.AddComponentParameter(17, "HorizontalGap", 10);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(list =>
        {
            // OrderBy is deferred, so Any above and this loop each run the sort again. Each card
            // reuses sequence numbers 19 to 21, and with no key set, cards are matched by
            // position.
            foreach (var card in _cards)
            {
                list.OpenComponent<TempTrackDeviceCard>(19);
                list.AddComponentParameter(20, "Device", card);
                list.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create(this, () => ShowDetails(card)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Until this finishes the page renders the empty state, since _cards is still null.
        await Reload();

        // Due time 0 and period 1000 ms: fires at once, then every second, re-rendering without
        // fetching data.
        _timer = new Timer(TimerCallback, null, 0, 1000);

        _hubConnection = HubConnectionFactory.GetHubConnection();
        // Registered before StartAsync; the string argument is not inspected, and the whole list
        // is reloaded.
        _hubConnection.On<string>("downlinkReceived", async (dev) =>
        {
            await Reload();
            StateHasChanged();

        });

        await _hubConnection.StartAsync();
    }

    void TimerCallback(Object? state)
    {
        StateHasChanged();
    }

    public async ValueTask DisposeAsync()
    {
        if (_hubConnection != null)
            await _hubConnection.DisposeAsync();

        if (_timer != null)
            await _timer.DisposeAsync();
    }
    private async Task<bool> Reload()
    {
        try
        {
            var cards = await ApiClient.GetCards();
            _cards = cards.OrderBy(x => x.Name);

            return true;
        }
        catch (Exception e)
        {
            // The previous cards stay on screen; on a first load the page stays in the empty
            // state.
            ToastService.ShowError("Neuspešno učitavanje podataka");
            return true;
        }
    }

    private void ShowDetails(DeviceCard card)
    {
        // forceLoad false navigates inside the running app without a full page reload.
        NavigationManager.NavigateTo($"/device/{card.DevEUI}", false);
    }

}
