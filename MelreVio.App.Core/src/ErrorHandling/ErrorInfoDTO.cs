/*
 * One note attached to an ErrorDTO. Sequence gives its position, starting at 0.
 */
using System;

namespace MelreVio.App.Core.ErrorHandling
{
    public class ErrorInfoDTO
    {
        public int Sequence { get; set; }
        public DateTime? Timestamp { get; set; }
        public string Category { get; set; }
        public string Text { get; set; }
    }
}
