using System.Collections.Generic;

namespace ObtaRex
{
    /// <summary>
    /// Headless test stand-in for the program's message window: the data layer shows it on its
    /// error paths. It records what it was asked to show instead of opening a window.
    /// </summary>
    public class winMessageDialog
    {
        public static readonly List<string> Shown = new List<string>();
        private readonly string _message;

        public winMessageDialog(bool question, string header, string message, string kindDialog)
        {
            _message = message;
        }

        public bool? ShowDialog()
        {
            Shown.Add(_message);
            return true;
        }
    }
}
