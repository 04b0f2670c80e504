using System;
using Clients.MtsPremium.Helpers;
using FluentValidation;
using FluentValidation.Results;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Валидатор ссылки МТС Premium: a link from which the bonus id can be read
    /// </summary>
    public class BonusLinkValidator : AbstractValidator<String>
    {
        public BonusLinkValidator()
        {
            RuleFor(item => item)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .Must(link => Uri.TryCreate(link, UriKind.Absolute, out _))
                .Must(link => BonusLinkHelper.GetGuidFromLink(link) != Guid.Empty);
        }

        public new ValidationResult Validate(String context)
        {
            // A null value becomes empty so the rules report it as empty rather than throwing.
            return base.Validate(context ?? String.Empty);
        }
    }
}
