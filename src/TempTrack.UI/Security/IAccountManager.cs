namespace TempTrack.UI.Security;

/// <summary>
/// The account calls of the sign-in pages and the header; every call answers with a result whose
/// ErrorList is never empty on failure.
/// </summary>
public interface IAccountManager
{
    Task<AccountResult> LoginAsync(string email, string password);
    Task LogoutAsync();
    Task<AccountResult> RegisterAsync(TempTrack.ApiContracts.DTOs.RegistrationModel model);
    Task<AccountResult> ResetPasswordAsync(string email);
    Task<AccountResult> ResetPasswordAsync(string email, string resetCode, string newPassword);
}

public class AccountResult
{
    public bool Succeeded { get; init; }
    public string[] ErrorList { get; init; } = [];
}
