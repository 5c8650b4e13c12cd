namespace TempTrack.ApiContracts.DTOs;

public class UserInfo
{
    public string Id { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public bool IsConfirmed { get; set; }
    public bool IsLocked { get; set; }
    /// <summary>
    /// Never null on a new instance; Clone gives the copy its own list.
    /// </summary>
    public List<string> Roles { get; set; } = [];

    /// <summary>
    /// A copy with its own role list, so edits to the copy leave this user unchanged.
    /// </summary>
    public UserInfo Clone()
    {
        var clone = (UserInfo)MemberwiseClone();
        // MemberwiseClone shares the list reference. The other members are strings and bools,
        // which can be shared, so only Roles needs copying.
        clone.Roles = [..Roles];
        return clone;
    }
}

public class Role
{
    public string Name { get; set; } = string.Empty;
}

public class LoginModel
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

public class RegistrationModel
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string ConfirmedPassword { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
}

public class ForgottenPasswordModel
{
    public string Email { get; set; } = string.Empty;
}

public class ResetPasswordModel
{
    public string NewPassword { get; set; } = string.Empty;
    public string ConfirmedPassword { get; set; } = string.Empty;
}
