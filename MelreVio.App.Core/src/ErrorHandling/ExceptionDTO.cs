/*
 * Serializable snapshot of one exception. InnerExceptions holds the child causes built by
 * ErrorHandler, and the constructor makes that list non-null so children can be added directly.
 */
using System.Collections.Generic;

namespace MelreVio.App.Core.ErrorHandling
{
    public class ExceptionDTO
    {
        public string TypeName { get; set; }
        public string TargetSite { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public List<ExceptionDTO> InnerExceptions { get; set; }
        public ExceptionDTO InnerException { get; set; }

        public ExceptionDTO()
        {
            InnerExceptions = new List<ExceptionDTO>();
        }
    }
}
