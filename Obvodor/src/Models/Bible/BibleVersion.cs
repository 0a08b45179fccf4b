/*
 * JSON model of one Bible translation, with display-only members kept out of serialization and a
 * Default lookup that picks the first version listed for the current app language.
 */
using Obvodor.Resources;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obvodor.Models.Bible
{
    public class BibleVersion
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("downloadPath")]
        public string DownloadPath { get; set; }

        [JsonIgnore]
        public bool IsChecked { get; set; } = false;

        [JsonIgnore]
        public string CloudDownload
        {
            get
            {
                // Only the CPDV key shows the cloud-download icon; every other version gets an
                // empty string.
                return Key == "CPDV" ? FontAwesome.CloudDownload : "";
            }
        }

        public static BibleVersion Default
        {
            get
            {
                var versions = App.State.Globals?.BibleVersions;
                if (versions != null && versions.Count > 0)
                {
                    // For a missing language, values stays null and the getter falls through to
                    // null.
                    versions.TryGetValue(App.CurrentLanguage, out List<BibleVersion> values);

                    if (values != null && values.Count > 0)
                    {
                        // A shallow copy, so setting IsChecked on the result leaves the shared
                        // global entry unchanged.
                        return (BibleVersion)values[0].MemberwiseClone();
                    }
                }

                return null;
            }
        }
    }
}
