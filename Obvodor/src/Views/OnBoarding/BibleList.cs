/*
 * A BibleVersion list, copied from the list given to the constructor, that also carries a language
 * key which is returned translated.
 */
using System.Collections.Generic;
using Obvodor.Models.Bible;
using Obvodor.Framework;

namespace Obvodor.Views.OnBoarding
{
    public class BibleList : List<BibleVersion>
    {
        string language;

        public string Language
        {
            // The key is kept raw and translated on every read.
            get { return Framework.i18n.Translate(language); }
            set { language = value; }
        }

        public List<BibleVersion> BibleVersions
        {
            get { return this; }
        }

        public BibleList(List<BibleVersion> list)
            : base(list)
        {

        }
    }
}
