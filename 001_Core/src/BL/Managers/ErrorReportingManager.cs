/*
 * Posts error reports to the report endpoint under the base URL through the shared BaseSource
 * instance, either as indexed form fields or as a list of files, and returns true when the
 * response carries no error.
 */
using Core.DL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Core.BL.Managers
{
    public static class ErrorReportingManager
    {
        private const string PATH = "/live/report";

        public static async Task<bool> SendErrorReport(CancellationToken token, params string[] sReport)
        {
            List<KeyValuePair<string, string>> postValues = new List<KeyValuePair<string, string>>();

            for (int iIndex = 0; iIndex < sReport.Length; iIndex++)
            {
                // Keys follow argument order, so two strings post "report[0]" and "report[1]";
                // with no strings, an empty list is posted.
                postValues.Add(new KeyValuePair<string, string>(@"report[" + iIndex.ToString() + @"]", sReport[iIndex]));
            }

            var response = await BaseSource.GetInstance().PostApiRequestTask(BaseSource.BaseUrl + PATH, postValues, token);
            return response.Error == null;
        }

        public static async Task<bool> SendErrorReportFiles(CancellationToken token, params string[] files)
        {
            // No form fields are sent here; the file list goes as the fourth argument.
            var response = await BaseSource.GetInstance().PostApiRequestTask(BaseSource.BaseUrl + PATH, null, token, files.ToList());
            return response.Error == null;
        }
    }
}
