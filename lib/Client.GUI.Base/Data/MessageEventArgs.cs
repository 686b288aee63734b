using System;

namespace Client.GUI.Base.Data
{
    /// <summary>
    /// A message a model asks the view to show.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }

        public string Message { get; }
    }
}
