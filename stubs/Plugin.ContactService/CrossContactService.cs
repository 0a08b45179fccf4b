// Stand-in for the Plugin.ContactService package: the phone's contacts, read from the JSON file that the
// phone stand-in names in ContactsFile (an array of {"name", "numbers", "photoUriThumbnail"}).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.ContactService.Shared;

namespace Plugin.ContactService
{
    public static class CrossContactService
    {
        /// <summary>
        /// The contacts file; no contacts while it is unset or absent.
        /// </summary>
        public static string ContactsFile { get; set; }

        public static ContactServiceImplementation Current { get; } = new ContactServiceImplementation();
    }

    public class ContactServiceImplementation
    {
        public Task<IList<Contact>> GetContactListAsync()
        {
            var file = CrossContactService.ContactsFile;
            IList<Contact> contacts = file != null && File.Exists(file)
                ? JsonConvert.DeserializeObject<List<Contact>>(File.ReadAllText(file))
                : new List<Contact>();
            return Task.FromResult(contacts);
        }
    }
}

namespace Plugin.ContactService.Shared
{
    public class Contact
    {
        public string Name { get; set; }

        public IList<string> Numbers { get; set; }

        /// <summary>
        /// The last of Numbers, null when there is none.
        /// </summary>
        public string Number => Numbers?.LastOrDefault();

        public string PhotoUriThumbnail { get; set; }
    }
}
