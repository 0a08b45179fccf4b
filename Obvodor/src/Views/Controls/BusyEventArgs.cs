/*
 * Event data with one flag saying whether something is busy.
 */
using System;

namespace Obvodor.Views.Controls
{
    public class BusyEventArgs : EventArgs
    {
        public bool IsBusy { get; set; }
    }
}
