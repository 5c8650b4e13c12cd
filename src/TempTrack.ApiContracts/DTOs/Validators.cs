using FluentValidation;

namespace TempTrack.ApiContracts.DTOs;

public class LoginModelValidator : AbstractValidator<LoginModel>
{
    public LoginModelValidator()
    {
        // With Stop, a rule halts at its first failure. An empty email then gets only the "enter"
        // message, not also the format message.
        RuleLevelCascadeMode = CascadeMode.Stop;
        RuleFor(x => x.Email).NotEmpty().WithMessage("Unesite email adresu.")
            .EmailAddress().WithMessage("Email adresa nije ispravna.");
        RuleFor(x => x.Password).NotEmpty().WithMessage("Unesite lozinku.");
    }
}

public class RegistrationModelValidator : AbstractValidator<RegistrationModel>
{
    public RegistrationModelValidator()
    {
        RuleLevelCascadeMode = CascadeMode.Stop;
        RuleFor(x => x.Email).NotEmpty().WithMessage("Unesite email adresu.")
            .EmailAddress().WithMessage("Email adresa nije ispravna.");
        RuleFor(x => x.Password).NotEmpty().WithMessage("Unesite lozinku.")
            .MinimumLength(6).WithMessage("Lozinka mora imati najmanje 6 karaktera.");
        // Compared with Password whatever Password's own rules report. An empty pair passes here
        // and is reported by the Password rule.
        RuleFor(x => x.ConfirmedPassword).Equal(x => x.Password).WithMessage("Lozinke se ne poklapaju.");
        RuleFor(x => x.FirstName).NotEmpty().WithMessage("Unesite ime.");
        RuleFor(x => x.LastName).NotEmpty().WithMessage("Unesite prezime.");
    }
}

public class ForgottenPasswordModelValidator : AbstractValidator<ForgottenPasswordModel>
{
    public ForgottenPasswordModelValidator()
    {
        RuleLevelCascadeMode = CascadeMode.Stop;
        RuleFor(x => x.Email).NotEmpty().WithMessage("Unesite email adresu.")
            .EmailAddress().WithMessage("Email adresa nije ispravna.");
    }
}

public class ResetPasswordModelValidator : AbstractValidator<ResetPasswordModel>
{
    public ResetPasswordModelValidator()
    {
        RuleLevelCascadeMode = CascadeMode.Stop;
        RuleFor(x => x.NewPassword).NotEmpty().WithMessage("Unesite novu lozinku.")
            .MinimumLength(6).WithMessage("Lozinka mora imati najmanje 6 karaktera.");
        RuleFor(x => x.ConfirmedPassword).Equal(x => x.NewPassword).WithMessage("Lozinke se ne poklapaju.");
    }
}

public class DeviceEditModelValidator : AbstractValidator<DeviceEditModel>
{
    public DeviceEditModelValidator()
    {
        // One check per property, so no cascade mode is needed.
        RuleFor(x => x.Name).NotEmpty().WithMessage("Unesite naziv uređaja.");
    }
}

public class AlertValidator : AbstractValidator<Alert>
{
    public AlertValidator()
    {
        // NotEmpty fails for null as well as for an empty value or an empty collection.
        RuleFor(x => x.Devices).NotEmpty().WithMessage("Izaberite bar jedan senzor.");
        RuleFor(x => x.Implementation).NotEmpty().WithMessage("Izaberite kanal obaveštavanja.");
    }
}
