using System.Collections.Generic;
using System.Linq;
using MelreVio.App.Content.ViewModels;

namespace LoyaltyApp.Infrastructure.Validations
{
    /// <summary>
    /// A value with its validation rules. <see cref="GetValidationResult"/> checks the value
    /// against the rules in registration order and sets <see cref="IsValid"/> and
    /// <see cref="ErrorText"/>.
    /// </summary>
    public class ValidatableObject<T> : PropertyChangedBase
    {
        private readonly List<IValidationRule<T>> _ValidationRules = new List<IValidationRule<T>>();
        private bool _IsSpaceTrimmed;
        private T _Value;
        private bool _IsValid = true;
        private string _ErrorText;

        #region Public properties

        public T Value
        {
            get => _Value;
            set => SetField(ref _Value, value);
        }

        public bool IsValid
        {
            get => _IsValid;
            private set => SetField(ref _IsValid, value);
        }

        /// <summary>
        /// The first failing rule's message; null while the value passes.
        /// </summary>
        public string ErrorText
        {
            get => _ErrorText;
            private set => SetField(ref _ErrorText, value);
        }

        #endregion

        #region Public methods

        public void RegisterValidationRule(IValidationRule<T> rule)
        {
            _ValidationRules.Add(rule);
        }

        /// <summary>
        /// From now on a string value loses its leading and trailing spaces before it is checked,
        /// so the trimmed value is what the rules see and what callers read afterwards.
        /// </summary>
        public void RegisterSpaceTrimValueManipulation()
        {
            _IsSpaceTrimmed = true;
        }

        public bool GetValidationResult()
        {
            if (_IsSpaceTrimmed && Value is string text)
                Value = (T)(object)text.Trim();

            var failedRule = _ValidationRules.FirstOrDefault(rule => !rule.Check(Value));
            ErrorText = failedRule?.ValidationMessage;
            IsValid = failedRule == null;
            return IsValid;
        }

        #endregion
    }
}
