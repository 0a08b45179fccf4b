/*
 * Firestore model for stations content, stored as the document "stations" in the globals
 * collection and read back by GetAsync. It holds language-tagged reflection sets and image sets.
 * Each list is read through GetOrInit. An image set generates fourteen image URLs from
 * ImagePathFormat, its id and its owner whenever the stored list holds fewer than fourteen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("globals")]
    public class Stations : BaseModel
    {
        /// <summary>
        /// {0} is an image set id and {1} is a 1-based station number or "preview". For example, id
        /// "a" and 3 give a path ending "/a/3.jpg".
        /// </summary>
        public const string ImagePathFormat = "https://assets.example/stations/{0}/{1}.jpg";
        private List<ReflectionSet> reflectionSets;
        private List<ImageSet> imageSets;

        [JsonProperty("reflectionSets")]
        public List<ReflectionSet> ReflectionSets
        {
            get => GetOrInit(ref reflectionSets);
            set => reflectionSets = value;
        }

        [JsonProperty("imageSets")]
        public List<ImageSet> ImageSets
        {
            get => GetOrInit(ref imageSets);
            set => imageSets = value;
        }

        /// <summary>
        /// Reads one fixed document id instead of querying. UpsertAsync writes back into the same
        /// globals collection.
        /// </summary>
        public static async Task<Stations> GetAsync()
        {
            var snap = await Framework.Google.Firebase.Firestore.GetCollection<Stations>().GetDocument("stations").GetAsync();
            return snap.ModelFromData();
        }

        public class Reflection
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("body")]
            public string Body { get; set; }

            [JsonProperty("owner")]
            public Attribution Owner { get; set; }
        }

        /// <summary>
        /// One set of reflections with a language tag, a title and an owner.
        /// </summary>
        public class ReflectionSet
        {
            private List<Reflection> reflections;

            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("language")]
            public string Language { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("owner")]
            public Attribution Owner { get; set; }

            [JsonProperty("reflections")]
            public List<Reflection> Reflections
            {
                get => GetOrInit(ref reflections);
                set => reflections = value;
            }
        }

        public class ImageInfo
        {
            [JsonProperty("imageUrl")]
            public string ImageUrl { get; set; }

            [JsonProperty("owner")]
            public Attribution Owner { get; set; }
        }

        public class ImageSet
        {
            private List<ImageInfo> images;

            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("owner")]
            public Attribution Owner { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            /// <summary>
            /// Falls back to the owner's name when Title is null, and is null when both are
            /// missing.
            /// </summary>
            [JsonIgnore]
            public string PreviewTitle => Title ?? Owner?.Name;

            /// <summary>
            /// With ObjectCreationHandling.Replace, Json.NET assigns a new list through the private
            /// setter. Otherwise it would append into the list the getter returns, which may be the
            /// fourteen generated entries.
            /// </summary>
            [JsonProperty("images", ObjectCreationHandling = ObjectCreationHandling.Replace)]
            public List<ImageInfo> Images
            {
                get
                {
                    // A stored list shorter than 14 is discarded and replaced by entries numbered
                    // 1 to 14, each sharing the set's Owner. A list of 14 or more is returned as
                    // stored. Id and Owner are read at this moment and the result is cached, so
                    // they must be set before the first read.
                    if (images == null || images.Count < 14)
                    {
                        images = new List<ImageInfo>();
                        for (int i = 1; i <= 14; i++)
                        {
                            images.Add(new ImageInfo
                            {
                                ImageUrl = string.Format(ImagePathFormat, Id, i),
                                Owner = Owner,
                            });
                        }
                    }
                    return images;
                }
                private set => images = value;
            }

            /// <summary>
            /// Computed from Id on every read; it is never stored.
            /// </summary>
            [JsonIgnore]
            public string PreviewImageUrl => string.Format(ImagePathFormat, Id, "preview");
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Stations>().AddAsync(ref model, overwrite);
        }
    }
}
