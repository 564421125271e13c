using System;

namespace SYREDOR.Interfaces
{
    /// <summary>
    /// Новое название узла в дереве
    /// </summary>
    public class CustomNodeTextEventArgs : EventArgs
    {
        public CustomNodeTextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
