/*
 * Success flag and message for an operation; the generic subclass adds a typed result.
 */
namespace LoyaltyApp.Infrastructure.Services.Models
{
    public class ExecuteResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }

    public class ExecuteResult<T> : ExecuteResult
    {
        public T Result { get; set; }
    }
}
