// Stand-in for the Blazored.FluentValidation package, which no registry here serves: only the one
// component that the forms use. It validates the form's model with the FluentValidation validator
// that sits beside the model's type, on submit and on each field change, and puts the messages in
// the form's validation message store.
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    [CascadingParameter]
    private EditContext? EditContext { get; set; }

    private EditContext? _attached;
    private ValidationMessageStore? _messages;
    private IValidator? _validator;

    protected override void OnParametersSet()
    {
        if (EditContext == null)
        {
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} must be placed inside an EditForm.");
        }

        if (ReferenceEquals(EditContext, _attached))
        {
            return;
        }

        Detach();
        _attached = EditContext;
        _messages = new ValidationMessageStore(EditContext);
        _validator = FindValidator(EditContext.Model.GetType());
        EditContext.OnValidationRequested += ValidateModel;
        EditContext.OnFieldChanged += ValidateField;
    }

    /// <summary>
    /// Only the model's own assembly is scanned, and the validator is built through a parameterless
    /// constructor. The package also takes validators from dependency injection.
    /// </summary>
    private static IValidator? FindValidator(Type modelType)
    {
        var validatorType = typeof(IValidator<>).MakeGenericType(modelType);
        var type = modelType.Assembly.GetTypes()
            .FirstOrDefault(t => !t.IsAbstract && validatorType.IsAssignableFrom(t));

        return type == null ? null : (IValidator)Activator.CreateInstance(type)!;
    }

    private IEnumerable<ValidationFailure> Validate(EditContext context)
    {
        if (_validator == null)
        {
            return [];
        }

        return _validator.Validate(new ValidationContext<object>(context.Model)).Errors;
    }

    private void ValidateModel(object? sender, ValidationRequestedEventArgs e)
    {
        var context = (EditContext)sender!;
        _messages!.Clear();
        foreach (var failure in Validate(context))
        {
            _messages.Add(context.Field(failure.PropertyName), failure.ErrorMessage);
        }

        context.NotifyValidationStateChanged();
    }

    private void ValidateField(object? sender, FieldChangedEventArgs e)
    {
        var context = (EditContext)sender!;
        var field = e.FieldIdentifier;
        _messages!.Clear(field);
        foreach (var failure in Validate(context).Where(x => x.PropertyName == field.FieldName))
        {
            _messages.Add(field, failure.ErrorMessage);
        }

        context.NotifyValidationStateChanged();
    }

    private void Detach()
    {
        if (_attached == null)
        {
            return;
        }

        _messages?.Clear();
        _attached.OnValidationRequested -= ValidateModel;
        _attached.OnFieldChanged -= ValidateField;
        _attached = null;
    }

    public void Dispose() => Detach();
}
