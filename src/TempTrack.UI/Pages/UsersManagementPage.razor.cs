/*
 * Admin-only page that lists users through the API client, 10 per page. It loads the list once on
 * initialization and again after each edit dialog that is not cancelled. Editing opens a panel
 * dialog, with its default buttons turned off, and passes it the result of userInfo.Clone().
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Components;
using TempTrack.UI.Services;

namespace TempTrack.UI.Pages;

[Authorize(Roles = "Admin")]
public partial class UsersManagementPage
{
    [Inject] private ApiClient ApiClient { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IToastService ToastService { get; set; } = default!;

    private IEnumerable<UserInfo>? _users;
    private PaginationState _pagination = new() { ItemsPerPage = 10 };

    protected override async Task OnInitializedAsync()
    {
        await Reload();
    }

    private async Task Reload()
    {
        try
        {
            _users = await ApiClient.GetUsers();
        }
        catch (Exception)
        {
            ToastService.ShowError("Neuspešno učitavanje korisnika");
        }
    }

    private async Task EditUser(UserInfo userInfo)
    {
        var dialogRef = await DialogService.ShowPanelAsync<UserEditDialog>(userInfo.Clone(), new DialogParameters
        {
            Title = "Podaci o korisniku",
            PrimaryAction = null,
            SecondaryAction = null,
        });
        
        var result = await dialogRef.Result;

        // Any result that is not cancelled counts as a save, so the list is reloaded to show the
        // server's current data.
        if (!result.Cancelled)
        {
            ToastService.ShowSuccess("Podaci su uspešno sačuvani");
            await Reload();
        }
    }
}
