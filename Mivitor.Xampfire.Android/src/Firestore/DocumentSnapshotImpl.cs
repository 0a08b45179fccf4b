/*
 * Exposes one Firestore DocumentSnapshot as .NET data: Data and GetField convert Java values
 * through DataConvert. ModelFromData builds a typed model by turning the converted dictionary into
 * JSON and back. The model then takes its Id and DocRefPath from the snapshot itself, not from the
 * stored fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Firebase.Firestore;
using Mivitor.Xampfire.Android.Utils;
using Mivitor.Xampfire.Collections;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Object = Java.Lang.Object;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    public class DocumentSnapshotImpl<T> : IDocumentSnapshot<T> where T : BaseModel
    {
        public DocumentSnapshot FSDocumentSnapshot;

        public DocumentSnapshotImpl(DocumentSnapshot snapshot)
        {
            FSDocumentSnapshot = snapshot;
        }

        /// <summary>
        /// Null for a missing document, so callers can tell "no document" apart from an empty one.
        /// </summary>
        public Dictionary<string, object> Data => Exists? (Dictionary<string, object>)DataConvert.ToDictionary(FSDocumentSnapshot.Data) : null;

        public string Id => FSDocumentSnapshot.Id;

        public bool Exists => FSDocumentSnapshot.Exists();

        /// <summary>
        /// keyPath uses dots for nesting; for example, "address.city" reads the map under address,
        /// then its city entry. Each step handles the three map types the Java side may return. A
        /// non-map value leaves current unchanged for the remaining keys. Any exception during the
        /// walk or the conversion yields null.
        /// </summary>
        public object GetField(string keyPath)
        {
            try
            {
                string[] keys = keyPath.Split('.');
                dynamic current = FSDocumentSnapshot.Data;

                foreach (string key in keys) 
                {
                    if (current is IDictionary<string, Object> map)
                        current = map[key];
                    else if (current is Java.Util.AbstractMap absMap)
                        current = absMap.Get(key);
                    else if (current is global::Android.Runtime.JavaDictionary jDict)
                        current = jDict[key];                    
                }

                return DataConvert.ToObject(current);                
            }
            catch
            {
                return null;
            }
            
        }

        public T ModelFromData()
        {
            // Returns null for a missing document or null data rather than an empty model.
            if (!Exists || FSDocumentSnapshot.Data == null) return null;
            var dict = DataConvert.ToDictionary(FSDocumentSnapshot.Data);
            var json = JsonConvert.SerializeObject(dict);
            var collName = FSDocumentSnapshot.Reference.Parent.Path;
            // Newtonsoft maps the JSON property names onto T's members.
            var m = JsonConvert.DeserializeObject<T>(json);

            if(m != null)
            {
                m.Id = FSDocumentSnapshot.Id;
                m.DocRefPath = FSDocumentSnapshot.Reference.Path;
            }
            return m;
        }            
    }
}
