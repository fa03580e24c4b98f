/*
 * Generic rule that checks a value of type T and carries a settable validation message.
 */
namespace LoyaltyApp.Infrastructure.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
