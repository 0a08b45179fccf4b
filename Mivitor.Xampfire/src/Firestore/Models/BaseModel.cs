/*
 * Base class for models stored in Firestore. Each instance keeps its document path in DocRefPath
 * next to its id, and collection names come from the CollectionAttribute on the model type. SetId
 * and the Id setter fill DocRefPath. GetDocumentRef, GetCollectionRef and UpdateFields then use
 * that path with the IFirestore service from DependencyService. UpdateFields maps dotted C#
 * property paths to JSON field names and sends a partial update through reflection. ToDictionary
 * turns a model into a nested dictionary by way of JSON. Each subclass supplies its own save in
 * UpsertAsync.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Storage;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Mivitor.Xampfire.Firestore.Models
{
    public abstract class BaseModel
    {
        /// <summary>
        /// Each concrete model supplies its own save; overwrite defaults to false.
        /// </summary>
        public abstract Task UpsertAsync(bool overwrite = false);

        /// <summary>
        /// The backing field for Id is serialized under the JSON name "_id".
        /// </summary>
        [JsonProperty("_id")]
        string id;

        /// <summary>
        /// Replaces a field still holding its default (null for references) with a new instance
        /// from the type's parameterless constructor, writes it back through ref, and returns it.
        /// </summary>
        public static T GetOrInit<T>(ref T instance)
        {
            if (EqualityComparer<T>.Default.Equals(instance, default(T)))
            {
                instance = (T)Activator.CreateInstance(typeof(T));
            }

            return instance;
        }

        static string ToCamelCase(string str)
        {
            // Null, empty or whitespace input is returned unchanged; otherwise only the first
            // character is lowered, so "StoreItem" becomes "storeItem".
            if (!string.IsNullOrWhiteSpace(str))
            {
                var lcStr = char.ToLowerInvariant(str[0]);

                return $"{lcStr}{str.Substring(1)}";
            } else
            {
                return str;
            }
        }

        /// <summary>
        /// Resolved from DependencyService on every access, so each platform must register an
        /// IFirestore implementation before any model method that uses it runs.
        /// </summary>
        public static IFirestore FirestoreInstance => DependencyService.Get<IFirestore>();
        public static string GetCollectionName(Type type)
        {
            var camelCased = ToCamelCase(type.Name);

            // The name comes only from a CollectionAttribute on the type; a type without one
            // yields null, and the paths built from it then start with "/".
            var collAttr = type.GetCustomAttributes().FirstOrDefault(a => a is Injections.Firebase.Firestore.CollectionAttribute) as Injections.Firebase.Firestore.CollectionAttribute;

            return collAttr?.CollectionName;
        }
        public static string GetCollectionName<T>()
        {
            return GetCollectionName(typeof(T));
        }
        public string GetCollectionName()
        {
            return GetCollectionName(GetType());
        }
        [JsonIgnore]
        public string DocRefPath { get; set; }

        /// <summary>
        /// This is required for storing DocRefPath on sub-sub-collections
        /// So subcollection of a Dispensary model
        /// </summary>
        [JsonIgnore]
        public string EncodedDocRefPath { get { return DocRefPath.Replace("/", "|").Replace(".", "•"); } }
        /// <summary>
        /// Reverses EncodedDocRefPath, turning "|" back into "/" and "•" back into ".", so
        /// "stores|a•b" becomes "stores/a.b".
        /// </summary>
        public static string DecodeDocRefPath(string path)
        {
            return path.Replace("|", "/").Replace("•", ".");
        }

        /// <summary>
        /// DateTimeConverter reads a blank value as DateTime.MinValue, so a document missing these
        /// dates still deserializes.
        /// </summary>
        [JsonProperty("createdAt"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("updatedAt"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// True until an id is assigned; a blank or whitespace id also counts as new.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get { return string.IsNullOrWhiteSpace(Id); } }

        /// <summary>
        /// The only time this really matters is if you want to use a custom ID for the document (ie: user ID)
        /// </summary>
        /// <returns>Reference to your new instance (in case you want to chain inits)</returns>
		public static T New<T>(string id, string explicitPath = null) where T: BaseModel
        {
            // The model type needs a public parameterless constructor for Activator.
            var model = (T)Activator.CreateInstance(typeof(T));

            model.SetId<T>(id, explicitPath);

            return model;
		}

        public void SetId<T>(string id, string explicitPath = null) where T: BaseModel
        {
            // The Id setter runs first and may fill DocRefPath from the runtime type; the
            // assignment below then replaces that path.
            Id = id;
            
            // An explicit collection path gets the id appended, so ("u1", "orgs/o1/users") gives
            // "orgs/o1/users/u1", while a path already ending in the id is kept as it is.
            if (explicitPath != null && !explicitPath.EndsWith(id))
            {
                explicitPath = $"{explicitPath}/{id}";
            }

            // With no explicit path, the collection name of T is used, so for a type marked
            // [Collection("users")] the id "u1" gives "users/u1".
            DocRefPath = explicitPath ?? $"{GetCollectionName<T>()}/{id}";
        }

        public string Id
        {
            get => id;
            set
            {
                id = value;

                // DocRefPath is only filled when still null, so changing Id later does not move an
                // existing path.
                if (DocRefPath == null)
                {
                    DocRefPath = $"{this.GetCollectionName()}/{id}";
                }
            }
        }

        public static async Task<T> GetModelAsync<T>(string modelId) where T: BaseModel {
            // A blank id returns null without querying Firestore.
            if (string.IsNullOrWhiteSpace(modelId))
            {
                return null;
            }

            var doc = await FirestoreInstance.GetCollection<T>().GetDocument(modelId).GetAsync();

            // A null snapshot gives null; otherwise the snapshot builds the model.
            return doc?.ModelFromData();
        }

        public Task UpdateFields(params string[] fields)
        {
            var fieldUpdates = new Dictionary<string, object>();

            foreach (var field in fields)
            {
                // Get the instance the property points to
                var splitPath = field.Split('.');

                var instance = (object)this;
                var levels = new List<string>();
                PropertyInfo prop = null;
                foreach (var node in splitPath)
                {
                    prop = instance.GetType().GetProperty(node);

                    var propValue = prop.GetValue(instance);

                    // Get the value
                    instance = propValue;

                    // Every property on the path must carry a JsonPropertyAttribute, whose names
                    // are joined into the Firestore key, for example "address.city".
                    var jsonPropInfo = (JsonPropertyAttribute)Attribute.GetCustomAttribute(prop, typeof(JsonPropertyAttribute));
                    levels.Add(jsonPropInfo.PropertyName);
                }

                var joined = string.Join(".", levels);
                // A nested object is passed through ToDictionary, so it is sent as a map of
                // its JSON fields; other values are sent as they are.
                var value = instance == null ? null : Convert.ChangeType(instance, prop.PropertyType);
                // A nested object such as a GeoPoint serializes to a JSON object and is sent as a
                // dictionary {"latitude", "longitude"}; strings, numbers and null are sent as they
                // are.
                fieldUpdates[joined] = value == null || JToken.FromObject(value).Type != JTokenType.Object ? value : ToDictionary(value);
            }

            // Reflection calls GetDocumentRef with the model's runtime type, so the reference is
            // typed to the concrete subclass rather than to BaseModel.
            var docRef = GetType().GetMethod(nameof(GetDocumentRef)).MakeGenericMethod(GetType()).Invoke(this, null);
            // Picks the UpdateAsync overload that takes the field dictionary and returns its Task
            // for the caller to await.
            return (Task)docRef.GetType().GetMethod(nameof(IDocumentReference<BaseModel>.UpdateAsync), new Type[] { fieldUpdates.GetType() }).Invoke(docRef, new object[] { fieldUpdates });
        }

        public Dictionary<string, object> ToDictionary(object portion = null)
        {
            var settings = new NestedDictionaryConverter();
            // Serializing and then reading back with NestedDictionaryConverter gives a dictionary
            // keyed by JSON names, with nested objects as nested dictionaries; a null portion
            // converts the whole model.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(portion ?? this), settings);
        }

        public ICollectionReference<T> GetCollectionRef<T>() where T : BaseModel
        {
            // Use the current document path to get the parent collection path, then get that collection
            string path = string.IsNullOrWhiteSpace(DocRefPath) ? GetCollectionName<T>() : FirestoreInstance.GetDocument<T>(DocRefPath).GetParent().GetPath();

            // Without a DocRefPath the collection named by T's attribute is used; otherwise it is
            // the parent collection of this document.
            return FirestoreInstance.GetCollection<T>(path);
        }

        public IDocumentReference<T> GetDocumentRef<T>() where T : BaseModel
        {
            // The stored DocRefPath takes precedence; a collection-name/id path is built only when
            // it is null.
            var path = DocRefPath ?? $"{GetCollectionName<T>()}/{Id}";
            return FirestoreInstance.GetDocument<T>(path);
        }

        // Sometimes you want to get a subcollection
        public ICollectionReference<T> GetSubcollectionRef<T>() where T : BaseModel
        {
            // This document's reference is taken with BaseModel as its type, and its
            // GetCollection<T> gives the typed child collection.
            var thisDoc = this.GetDocumentRef<BaseModel>();

            return thisDoc.GetCollection<T>();
        }
    }
}
