/*
 * Event arguments carrying a single error description string.
 */
using System;

namespace Obvodor.Views.Controls
{
    public class ErrorEventArgs : EventArgs
    {
        public string Description;
    }
}
