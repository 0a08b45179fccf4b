/*
 * Holds one contact's name, photo URIs, phone numbers and emails, exposing the last number and
 * last email as the primary ones.
 */
using System.Linq;
using System.Collections.Generic;

namespace Obvodor.Models
{
    public class Contact
    {
        public string Name { get; set; }

        public string PhotoUri { get; set; }

        public string PhotoUriThumbnail { get; set; }

        /// <summary>
        /// Takes the last entry; null when Numbers is null or empty, and Email behaves the same
        /// way.
        /// </summary>
        public string Number => Numbers?.LastOrDefault();

        public string Email => Emails?.LastOrDefault();

        public IEnumerable<string> Numbers { get; set; }

        public IEnumerable<string> Emails { get; set; }

        public override string ToString() => Name;
    }
}
