/*
 * Carries one raw websocket message: its counter, socket type, message kind, modify date and
 * parsed JSON reply. Through the second constructor it carries only a CallError instead.
 */
using System.Collections.Generic;
using Core.BL;


namespace Core.DL
{
    public class WebSocketMessageRawDataReceivedEventArgs : BaseApiCallCompletedEventArgs
    {
        /// <summary>
        /// Unknown is 0, so an error instance, which never sets MessageType, reports Unknown.
        /// </summary>
        public enum WebSocketMessageType
        {
            Unknown = 0,
            Events = 1,
            Coeffs = 2
        }

        public long ModifyDate { get; set; }
        public long Counter { get; set; }
        public WebSocketType SocketType { get; set; }
        
        public WebSocketMessageType MessageType { get; set; }
        
        /// <summary>
        /// Passing null to the base marks the message as received without error.
        /// </summary>
        public WebSocketMessageRawDataReceivedEventArgs(long Counter, WebSocketType SocketType, WebSocketMessageType MessageType, long ModifyDate, Dictionary<string, object> Reply)
            : base(null)
        {
            this.Counter = Counter;
            this.SocketType = SocketType;
            this.MessageType = MessageType;
			this.ModifyDate = ModifyDate;
            this.Reply = Reply; // Json objects
        }

        public WebSocketMessageRawDataReceivedEventArgs(CallError error) : base(error) { }
    }
}
