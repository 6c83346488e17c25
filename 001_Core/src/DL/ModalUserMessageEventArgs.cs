/*
 * Holds the title, message text and close flag of a modal message for the user; every value is
 * optional, defaulting to null, null and false.
 */
namespace Core.DL
{
    public class ModalUserMessageEventArgs
    {
        public string Title {get; set;}
        public string Message { get; set; }
        public bool Close { get; set; }

        public ModalUserMessageEventArgs(string Title = null, string Message = null, bool Close = false)
        {
            this.Title = Title;
            this.Message = Message;
            this.Close = Close;
        }
    }
}
