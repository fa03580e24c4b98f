/*
 * Carries one error report: client, machine and application details, the exception tree as
 * ExceptionDTO, and an ordered list of extra notes.
 */
using System;
using System.Collections.Generic;

namespace MelreVio.App.Core.ErrorHandling
{
    public class ErrorDTO
    {
        public int ClientID { get; set; }
        public string ComputerName { get; set; }
        public string WorkstationName { get; set; }
        public string OperatingSystemName { get; set; }
        public bool VisibleToUser { get; set; }
        public string ApplicationVersion { get; set; }
        public string ApplicationName { get; set; }
        public string Description { get; set; }
        public ExceptionDTO Exception { get; set; }
        public List<ErrorInfoDTO> Information { get; set; }

        public override string ToString()
        {
            // Requires Exception to be set. Reads only the top-level message and stack trace, not
            // the inner exceptions.
            return Exception.Message + Environment.NewLine + Exception.StackTrace;
        }

        public ErrorDTO()
        {
            this.Information = new List<ErrorInfoDTO>();
        }
    }
}
