/*
 * Turns an exception into an ErrorDTO and sends it to a remote error service. ToErrorModel builds
 * the report and converts the exception tree recursively through ExceptionToDTOModel, and AddInfo
 * appends numbered notes. Post checks the report, sends it with ErrorHandlerExchangeService and
 * returns the service's RegistrationResult. ErrorHandlerLocaleProvider fixes the culture of these
 * requests to English, whatever the user's locale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using MelreVio.App.Core.Localization;

namespace MelreVio.App.Core.ErrorHandling
{
    [System.Runtime.Serialization.DataContract]
    public class RegistrationResult
    {
        [System.Runtime.Serialization.DataMember]
        public int OccurenceID { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ErrorKey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string FixedVersionTxt { get; set; }
        
        [System.Runtime.Serialization.DataMember]
        public bool TransportSuccessfull { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string TransportErrorDetails { get; set; }

        /// <summary>
        /// Derived from FixedVersionTxt on every read: "2.1" yields version 2.1, while "2",
        /// non-version text or null yield null. Setting null clears the text.
        /// </summary>
        public Version FixedVersion
        {
            get
            {
                Version ver;
                if (Version.TryParse(FixedVersionTxt, out ver))
                {
                    return ver;
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    FixedVersionTxt = null;
                }
                else
                {
                    FixedVersionTxt = value.ToString();
                }
            }
        }

        /// <summary>
        /// True only when FixedVersionTxt parses, so text such as "2" without a minor part counts
        /// as not fixed.
        /// </summary>
        public bool IsFixed => FixedVersion != null;

        public RegistrationResult()
        {
            // A new result counts as transported until something sets this to false.
            TransportSuccessfull = true;
        }
    }

    public class ErrorHandlerLocaleProvider : ICurrentLocaleProvider
    {
        public System.Globalization.CultureInfo GetCurrentCultureInfo()
        {
            return new System.Globalization.CultureInfo("en");
        }
    }

    public class ErrorHandlerExchangeService : BaseExchangeService
    {
        public ErrorHandlerExchangeService(ICurrentLocaleProvider localizationService) : base (localizationService)
        {
            // The address is read once per instance, and a fixed fallback address is used when the
            // environment variable is unset.
            this.BaseAddress = new Uri(Environment.GetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL") ?? "http://errorhandler.example");
        }
    }

	public static class ErrorHandler
	{
	    static ErrorHandler()
	    {}

        public static ErrorDTO ToErrorModel(this Exception exception, bool visibleToUser, int clientID, string applicationName, string workstationName = null, string description = null, int innerExceptionsLimit = 10)
        {
            var model = new ErrorDTO
            {
                VisibleToUser = visibleToUser,
                ClientID = clientID,
                ApplicationName = applicationName,
                WorkstationName = workstationName,
                Description = description,
                Exception = ExceptionToDTOModel(exception, innerExceptionsLimit),
            };

            // A failed version or OS lookup does not stop the report: its message is appended to
            // Description, and an attached debugger is stopped here.
            try
            {
                model.ApplicationVersion = GetVersion().ToString();
                model.OperatingSystemName = GetOS();
            }
            catch(Exception ex)
            {
                model.Description = model.Description + " - TOERRORMODEL EXCEPTION: " + ex.Message;
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }

            return model;
        }

	    private static string GetOS()
	    {
            return "Android/iOS";
        }

        private static Version GetVersion()
        {
            return new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// count is the depth along the InnerException chain. With innerExceptionLimit 10 the root
        /// has count 0 and nodes up to count 10 are built, 11 levels at most. With limit 0 no
        /// InnerException is followed.
        /// </summary>
        private static ExceptionDTO ExceptionToDTOModel(Exception exception, int innerExceptionLimit, int count = 0)
	    {
	        var model = new ExceptionDTO
	        {
	            TypeName = exception.GetType().Name,
	            Source = exception.Source,
	            StackTrace = exception.StackTrace,
	            Message = exception.Message,
            };

            var inner = exception.InnerException;
            IList<Exception> multipleExceptions = null;

	        // Loader and aggregate exceptions carry several causes; each is added alongside the
	        // single InnerException, which is skipped when it is already one of them.
	        if (exception is ReflectionTypeLoadException rt)
	        {
                multipleExceptions = rt.LoaderExceptions.ToList();
            }

	        if (exception is AggregateException ag)
	        {
	            // Flatten unwraps nested AggregateExceptions, so each leaf cause becomes its own
	            // child.
	            multipleExceptions = ag.Flatten().InnerExceptions.ToList();
	        }

	        if (inner != null && count < innerExceptionLimit && multipleExceptions?.Contains(inner) != true)
	        {
	            model.InnerExceptions.Add(ExceptionToDTOModel(inner, innerExceptionLimit, count + 1));
	        }

	        // These children are added at count + 1 without a limit check; only the single
	        // InnerException chain is capped above.
	        if (multipleExceptions != null)
	        {
	            foreach (var ex in multipleExceptions)
	            {
	                model.InnerExceptions.Add(ExceptionToDTOModel(ex, innerExceptionLimit, count + 1));
	            }
	        }

	        return model;
	    }

        public static void AddInfo(this ErrorDTO model, string category, string text, DateTime? timestamp = null)
	    {
	        if (model.Information == null)
	        {
	            model.Information = new List<ErrorInfoDTO>();
	        }

	        // Sequence is the list size before adding, so entries number from 0 and the third note
	        // gets 2.
	        model.Information.Add(new ErrorInfoDTO
	        {
	            Category = category,
	            Text = text,
	            Timestamp = timestamp,
                Sequence = model.Information.Count,
	        });
	    } 

        public static async Task<ExchangeResult<RegistrationResult>> Post(this ErrorDTO error)
        {
            // A missing exception or type name throws before any request is built.
            if (error.Exception == null || string.IsNullOrWhiteSpace(error.Exception.TypeName))
            {
                throw new ArgumentNullException("Exception and Exception.TypeName is required!");
            }
            
            // Each call builds a new service and posts to the "error" resource with a 15-second
            // timeout and up to 3 retries.
            return await new ErrorHandlerExchangeService(new ErrorHandlerLocaleProvider()).Post<RegistrationResult>("error", error, TimeSpan.FromSeconds(15), maxRetries: 3);
        }
	}
}
