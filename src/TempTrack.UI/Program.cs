using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.UI;
using TempTrack.UI.Security;
using TempTrack.UI.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(_ => new ApiClient(new HttpClient(new CookieHandler { InnerHandler = new HttpClientHandler() })
{
    // A missing ApiUrl setting makes this throw when ApiClient is first resolved, not at startup.
    BaseAddress = new Uri(builder.Configuration["ApiUrl"]!)
}));
builder.Services.AddScoped<CookieAuthenticationStateProvider>();
// Both interfaces resolve to the one scoped provider, so the state that login and logout announce
// is the state the app's authorization reads.
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<CookieAuthenticationStateProvider>());
builder.Services.AddScoped<IAccountManager>(sp => sp.GetRequiredService<CookieAuthenticationStateProvider>());
builder.Services.AddAuthorizationCore();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddSingleton<IHubConnectionFactory, HubConnectionFactory>();
builder.Services.AddFluentUIComponents();

await builder.Build().RunAsync();
