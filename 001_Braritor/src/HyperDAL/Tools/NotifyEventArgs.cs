/*
 * Event data that holds one message string, set in the constructor and exposed read-only through
 * Message.
 */
using System;

namespace Braritor.HyperDAL.Tools
{
    public class NotifyEventArgs:EventArgs
    {
        string messageText;

        public NotifyEventArgs(string message)
        {
            // The message is stored as given, so a null argument makes Message return null.
            messageText = message;
        }

        public string Message
        {
            get { return messageText; }
        }
    }
}
