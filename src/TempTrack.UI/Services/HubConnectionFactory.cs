using Microsoft.AspNetCore.SignalR.Client;

namespace TempTrack.UI.Services;

public interface IHubConnectionFactory
{
    HubConnection GetHubConnection();
}

/// <summary>
/// A new connection to the backend's hub on each call; the page that asks for it disposes it.
/// </summary>
internal class HubConnectionFactory : IHubConnectionFactory
{
    private readonly Uri _hubUrl;

    public HubConnectionFactory(IConfiguration configuration)
    {
        _hubUrl = new Uri(new Uri(configuration["ApiUrl"]!), "hubs/sensors");
    }

    public HubConnection GetHubConnection() => new HubConnectionBuilder().WithUrl(_hubUrl).Build();
}
