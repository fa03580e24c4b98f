using System.Text.RegularExpressions;

namespace LoyaltyApp.Infrastructure.Validations
{
    /// <summary>
    /// Passes a value whose text is not null, empty or only white space.
    /// </summary>
    public class NotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value) => !string.IsNullOrWhiteSpace(value?.ToString());
    }

    /// <summary>
    /// Passes an e-mail address: name@domain.tld, without spaces.
    /// </summary>
    public class EmailRule<T> : IValidationRule<T>
    {
        internal static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public string ValidationMessage { get; set; }

        public bool Check(T value) => value != null && EmailRegex.IsMatch(value.ToString());
    }

    /// <summary>
    /// Passes digits only, e.g. a phone number without its country code or an SMS code.
    /// </summary>
    public class NumericRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value) => value != null && Regex.IsMatch(value.ToString(), @"^\d+$");
    }

    /// <summary>
    /// Passes an e-mail address or a phone number (digits, optionally after a leading +).
    /// </summary>
    public class EmailOrPhoneNumberRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value) => value != null && (EmailRule<T>.EmailRegex.IsMatch(value.ToString()) || Regex.IsMatch(value.ToString(), @"^\+?\d+$"));
    }
}
