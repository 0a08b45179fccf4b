/*
 * Bindable model for one tile of prayer content: a link, a display title, an image and whether it
 * opens a prayer. The nested subclasses are fixed built-in resources, and each constructor sets a
 * route under the app's link base, a localized title and a matching image. Prayer.ToResource
 * builds the other kind at runtime from a stored prayer. Because they are nested, the built-ins
 * are referenced as PrayResource.Rosary and so on, which is why PrayResource.Stations hides the
 * Stations data model inside this class.
 */
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Obvodor.Framework;
using Xamarin.Essentials;

namespace Obvodor.Models
{
    public class PrayResource : BindableModel
    {
        /// <summary>
        /// Fallback image. Prayer.ToResource uses the same URL as a literal, so changing this
        /// constant does not change that one.
        /// </summary>
        public const string ResourceDefaultImage = "https://assets.example/resources/pray.png";

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        /// <summary>
        /// Set true only by Prayer.ToResource; every built-in subclass leaves it at the default
        /// false.
        /// </summary>
        [JsonProperty("isPrayer")]
        public bool IsPrayer { get; set; }

        /// <summary>
        /// Used by Prayer.ToResource's object initializer and implicitly by each nested type's
        /// constructor.
        /// </summary>
        public PrayResource() { }

        #region Built-in resources
        /// <summary>
        /// Title is copied from i18n.Adoration once in the constructor and is never re-read, so it
        /// keeps the text of that moment even if the language changes later.
        /// </summary>
        public class Adoration : PrayResource
        {
            public Adoration()
            {
                Link = "https://app.example/adoration";
                Title = i18n.Adoration;
                Image = "https://assets.example/resources/adoration.jpg";
            }
        }

        /// <summary>
        /// Same pattern as Adoration: fixed link and image, with the title taken from i18n at
        /// construction.
        /// </summary>
        public class Rosary : PrayResource
        {
            public Rosary()
            {
                Link = "https://app.example/rosary";
                Title = i18n.Rosary;
                Image = "https://assets.example/resources/rosary.jpg";
            }
        }

        public class DivineMercyChaplet : PrayResource
        {
            public DivineMercyChaplet()
            {
                Link = "https://app.example/chaplet/dmc";
                Title = i18n.DivineMercyChaplet;
                Image = "https://assets.example/resources/dmc.jpg";
            }
        }
        
        public class Bible : PrayResource
        {
            public Bible()
            {
                Link = "https://app.example/bible";
                Title = i18n.Bible;
                Image = "https://assets.example/resources/bible.jpg";
            }
        }

        public class Catechism : PrayResource
        {
            public Catechism()
            {
                Link = "https://app.example/catechism";
                Title = i18n.Catechism;
                Image = "https://assets.example/resources/catechism.jpg";
            }
        }

        public class Confession : PrayResource
        {
            public Confession()
            {
                Link = "https://app.example/confession";
                Title = i18n.Confession;
                Image = "https://assets.example/resources/confession.jpg";
            }
        }

        public class MassTimes : PrayResource
        {
            public MassTimes()
            {
                Link = "https://app.example/masstimes";
                Title = i18n.MassTimes;
                Image = "https://assets.example/resources/mass-times.jpg";
            }
        }

        public class MassReadings : PrayResource
        {
            public MassReadings()
            {
                Link = "https://app.example/readings";
                Title = i18n.MassReadings;
                Image = "https://assets.example/resources/mass-readings.jpg";
            }
        }

        public class PopeTweets : PrayResource
        {
            public PopeTweets()
            {
                Link = "https://app.example/pope";
                Title = i18n.PopeTweets;
                Image = "https://assets.example/resources/pope.jpg";
            }
        }

        /// <summary>
        /// Shares its name with Obvodor.Models.Stations; inside PrayResource the nested type wins,
        /// so the data model needs full qualification there.
        /// </summary>
        public class Stations : PrayResource
        {
            public Stations()
            {
                Link = "https://app.example/stations";
                Title = i18n.Stations;
                Image = "https://assets.example/resources/stations.jpg";
            }
        }
        #endregion
    }
}
