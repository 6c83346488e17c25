/*
 * Holds a typed error code and message, and builds an error report when a request URL is given.
 * Unless the error is one of three expected outcomes (a custom user message, a user cancellation
 * or a wrong login), the constructor sends the message to ProcessNotification. That method logs it
 * and passes it to BL.BaseApiCallCompletedEventArgs.AddNotifications.
 */
using System;

namespace Core.DL
{
  [Serializable]
  public class CallError
  {
    public enum ErrorTypes {
      Unknown = 0,
      Network = 1,
      Parse = 2,
      API = 3,
      BL = 4,
      Cardreader = 5,
      TerminalServer = 6,
      Translation = 7
    }

    public long Code { get; set; }
    public string Message { get; set; }
    public ErrorTypes ErrorType { get; set; }
    public string ErrorReport { get; set; }

    public static event EventHandler ProcessNotificationEvent = delegate { };

		public CallError(ErrorTypes etType, long iCode, string Url, string sMessage, string tcua = null, string tch = null) {
			Code = iCode;
			Message = sMessage;
			ErrorType = etType;
      if (!String.IsNullOrEmpty(Url))
			{
				// Formatting `this` calls ToString, which reads Code, Message and ErrorType, so
				// those must be assigned before this line.
				ErrorReport = String.Format("API Url: {0}, CallError: {1} \n", Url, this);
			}
      if (ErrorType == ErrorTypes.API && Code == (long)BL.APIErrorCodes.CustomUserMessage) {
        return;
      }
      if (ErrorType == ErrorTypes.BL && Code == (long)BL.BLErrorCodes.OperationCancelledByUser) {
        return;
      }
      if (ErrorType == ErrorTypes.API && Code == (long)BL.APIErrorCodes.WrongLoginOrPassword) {
        return;
      }
      ProcessNotification(Url, Message);
    }

    public static void ProcessNotification(string Url, string Message)
    {
      // A null or empty message is neither logged nor reported.
      if (!String.IsNullOrEmpty(Message))
      {
        Logging.Error(Message);
        BL.BaseApiCallCompletedEventArgs.AddNotifications(new BL.PayloadErrorReport(Url, Message));
      }
    }

    public override string ToString()
    {
      if (Message != null)
        return String.Format("{0} {1}: {2}", ErrorType.ToString(), Code, Message);
      else
        return String.Format("API Url: {0}, CallError: {1} \n", ErrorType.ToString(), Code);
    }
  }
}
