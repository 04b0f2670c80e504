using System;
using FluentValidation;
using FluentValidation.Results;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Валидатор для <see cref="String"/>
    /// </summary>
    public class PromocodeValidator : AbstractValidator<String>
    {
        private readonly String _phone;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PromocodeValidator(String phone = null)
        {
            _phone = phone;

            // The string must be 3 to 10 characters long and not empty, and only then is it
            // checked against the programme (the rule stops at the first failure); only an
            // Applied status counts as valid.
            RuleFor(item => item)
                .Cascade(CascadeMode.Stop)
                .Length(3, 10)
                .NotEmpty()
                .NotNull()
                .Must(BeAValidPromocode);
        }

        public new ValidationResult Validate(String context)
        {
            // A null code becomes empty so the rules report it as empty rather than throwing.
            context = context ?? String.Empty;
            // Carriage returns and line feeds from scanner or keyboard input are dropped before the
            // length check.
            context = context.Replace("\r", "").Replace("\n", "");

            return base.Validate(context);
        }

        private bool BeAValidPromocode(String promocode)
        {
            return PromocodeHelper.CheckPromocode(promocode, _phone) ==
                   PromocodeHelper.PromocodeStatus.Applied;
        }
    }
}
