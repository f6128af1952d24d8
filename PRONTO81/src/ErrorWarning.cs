/*
 * Collects error and warning strings in two separate lists. The ErrorWarning property in PROM
 * fills a fresh instance, and callers then read the messages and counts.
 */
using System.Collections.Generic;

namespace PRONTO81
{
    public class ErrorWarning
    {
        public void Clear()
        {
            ListErrorMessage.Clear();
            ListWarningMessage.Clear();
        }

        public void AddErrorMessage(string Message)
        {
            ListErrorMessage.Add(Message);
        }

        public void AddWarningMessage(string Message)
        {
            ListWarningMessage.Add(Message);
        }

        private List<string> ListErrorMessage = new List<string>();
        /// <summary>
        /// Returns the live list, not a copy, so anything added through it also changes CountError.
        /// </summary>
        public List<string> ErrorMessage
        {
            get { return ListErrorMessage; }
        }

        private List<string> ListWarningMessage = new List<string>();
        public List<string> WarningMessage
        {
            get { return ListWarningMessage; }
        }

        public int CountError
        {
            get { return ErrorMessage.Count; }
        }

        public int CountWarning
        {
            get { return WarningMessage.Count; }
        }

    }
}
