/*
 * Event arguments carrying the single TagIndex passed to the constructor.
 */
using System;
namespace Obvodor.Models
{
    public class TagEventArgs : EventArgs
    {
        public TagIndex Tag { get; set; }

        public TagEventArgs(TagIndex tag)
        {
            Tag = tag;
        }
    }
}
