using System;
using FluentValidation;
using FluentValidation.Results;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Валидатор номера телефона: 11 цифр, начиная с 7, with an optional leading "+"
    /// </summary>
    public class PhoneValidator : AbstractValidator<String>
    {
        public PhoneValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .Matches(@"^\+?7\d{10}$");
        }

        public new ValidationResult Validate(String context)
        {
            // A null value becomes empty so the rules report it as empty rather than throwing.
            return base.Validate(context ?? String.Empty);
        }
    }
}
