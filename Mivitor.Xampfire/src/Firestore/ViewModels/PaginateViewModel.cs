/*
 * Loads a Firestore collection one page at a time into a bindable ObservableCollection. Each
 * NextPage call builds a new query from the collection path, Limit, Wheres and optional OrderBy,
 * and starts after the last document of the previous page. The models are then appended to Items,
 * or inserted at the top. The previous page's snapshot is the only paging state. Paging stops once
 * a query returns no documents.
 */
using System;
using Xamarin.Forms;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Mivitor.Xampfire.Firestore.ViewModels
{
    public class PaginateViewModel<T> : BindableObject where T : BaseModel
    {
        const int LimitDefault = 25;
        private IQuerySnapshot<T> CurrentPageSnapshot { get; set; }
        /// <summary>
        /// Bindable so views can bind to Items; the constructor sets it to an empty collection.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
    BindableProperty.Create(nameof(Items), typeof(ObservableCollection<T>), typeof(CollectionViewModel<T>), default(ObservableCollection<T>), BindingMode.OneWay);
        public ObservableCollection<T> Items
        {
            get { return (ObservableCollection<T>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly BindableProperty ErrorMessageProperty =
    BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(CollectionViewModel<T>), default(string), BindingMode.OneWay);
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public string ExplicitPath { get; set; }
        public WhereClause[] Wheres { get; set; }

        string orderBy;
        public string OrderBy { 
            get {
                return orderBy;
            }
            set {
                // OrderBy must name a property of T that carries a JsonPropertyAttribute, because
                // NextPage reads the Firestore field name from that attribute.
                orderBy = value;

                // Store a cached reference to the propertyInfo for extracting values later at runtime
                OrderByProp = typeof(T).GetProperty(value);
            }
        }

        // For cacheing property references
        private PropertyInfo OrderByProp { get; set; }

        public bool OrderByDescending { get; set; }
        public bool HasOrderBy { get { return !string.IsNullOrWhiteSpace(OrderBy); } }
        public Action OnChange { get; set; }
        public bool ListenForDiffs { get; set; }
        public bool AddFromTop { get; set; }
        public int Limit { get; set; }
        public bool HasFetchedAll { get; private set; }

        private IFirestore FirestoreInstance { get; set; }

        public PaginateViewModel(IFirestore firestoreInstance)
        {
            FirestoreInstance = firestoreInstance;
            Items = new ObservableCollection<T>();
            // An empty array lets NextPage loop over Wheres without a null check.
            Wheres = new WhereClause[] { };

            ListenForDiffs = true;
            Limit = LimitDefault;
        }        

        public PaginateViewModel(IFirestore firestoreInstance, params WhereClause[] wheres): this(firestoreInstance)
        {
            Wheres = wheres;
        }

        public async Task NextPage()
        {
            // Set only after a query returns zero documents, so a final partial page is followed
            // by one more, empty, query.
            if (HasFetchedAll)
            {
                // We don't want to try querying if we don't need to
                // There are no more documents
                return;
            }

            // Create a local query instance so that we don't crete double-queries or modify the ViewModel settings
            var query = FirestoreInstance.GetCollection<T>(ExplicitPath).Limit(Limit);

            // Apply our Wheres
            foreach(WhereClause whereClause in Wheres)
            {
                query = query.Where(whereClause);
            }

            // Apply orderBy
            if (HasOrderBy)
            {
                var attr = (JsonPropertyAttribute)Attribute.GetCustomAttribute(OrderByProp, typeof(JsonPropertyAttribute));

                // Ordering uses the JSON field name, for example OrderBy "CreatedAt" is sent as
                // "createdAt".
                query = query.OrderBy(attr.PropertyName, OrderByDescending);
            }

            // Apply our pagination
            if (CurrentPageSnapshot?.Documents.Length > 0)
            {
                // Start from where we left off
                query = query.StartOffset(CurrentPageSnapshot.Documents[CurrentPageSnapshot.Documents.Length - 1], false);
            }

            // The new snapshot replaces the old one, so the next call starts after this page's
            // last document; an empty page leaves no cursor.
            CurrentPageSnapshot = await query.QueryAsync();

            foreach (T model in CurrentPageSnapshot.ModelsFromData())
            {
                if (AddFromTop)
                {
                    // Each model goes to index 0, so a page [A, B, C] puts Items in the order C,
                    // B, A above earlier items.
                    Items.Insert(0, model);
                } else
                {
                    Items.Add(model);
                }
            }

            HasFetchedAll = CurrentPageSnapshot.Documents.Length == 0;
        }
    }

}
