using System;
using FluentValidation;
using FluentValidation.Results;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Валидатор номера карты лояльности: digits only, at most 10 (the keyboard's limit), so it is
    /// never a phone number
    /// </summary>
    public class CardNumberValidator : AbstractValidator<String>
    {
        public CardNumberValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .MaximumLength(10)
                .Matches(@"^\d+$");
        }

        public new ValidationResult Validate(String context)
        {
            // A null value becomes empty so the rules report it as empty rather than throwing.
            return base.Validate(context ?? String.Empty);
        }
    }
}
