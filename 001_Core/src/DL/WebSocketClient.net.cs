/*
 * Declares a modal-message event delegate and a socket kind enum that defaults to Unknown.
 */
namespace Core.DL
{
    public delegate void ModalUserMessageEventHandler(object sender, ModalUserMessageEventArgs args);

    public enum WebSocketType
    {
        Unknown = 0,
        LiveBets = 1,
        LineBets = 2,
        LiveScores = 3
    }
}
