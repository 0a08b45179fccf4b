using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Obvodor.Models.Catechism {
    public static partial class Catechism {
        /// <summary>
        /// Reads an embedded table of contents: one entry a line, with title, paragraph range,
        /// path and indentation separated by tabs.
        /// </summary>
        static List<TocEntry> LoadEntries (string resourceName) {
            var entries = new List<TocEntry> ();
            using (var reader = new StreamReader (typeof (Catechism).GetTypeInfo ().Assembly.GetManifestResourceStream (resourceName))) {
                string line;
                while ((line = reader.ReadLine ()) != null) {
                    var columns = line.Split ('\t');
                    if (columns.Length < 4) {
                        continue;
                    }
                    entries.Add (new TocEntry {
                        Title = columns[0],
                        ParagraphRange = columns[1],
                        Path = columns[2],
                        Indentation = int.Parse (columns[3])
                    });
                }
            }
            return entries;
        }
    }
}
