using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Mivitor.Xampfire.Firestore.ViewModels
{
	/// <summary>
	/// Base VM for firestore services.
	/// </summary>
	public abstract class FirestoreViewModel : BindableObject
	{
		public static readonly BindableProperty ErrorMessageProperty = BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(FirestoreViewModel), null);
		public string ErrorMessage
		{
			get { return (string)GetValue(ErrorMessageProperty); }
			set { SetValue(ErrorMessageProperty, value); }
		}
		protected void OnError(string msg)
		{
			ErrorMessage = msg;
		}

		/// <summary>
		/// Non-null exactly while a listener is attached; StartListening relies on this to avoid
		/// attaching twice.
		/// </summary>
		protected Action ListenerUnsubscribe;

		public abstract void StartListening();
		public abstract void StopListening();
	}

	/// <summary>
	/// VM to load a Collection of items from firestore. Supports pinned items, paginated queries, and additional queries.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class CollectionViewModel<T> : FirestoreViewModel where T : BaseModel
	{
		public class QueryUpdatedArgs : EventArgs
		{
			public IQuerySnapshot<T> Snapshot { get; set; }
		}
		public class ErrorArgs : EventArgs
		{
			public string Message { get; set; }
		}
		public class DocumentChangedArgs : EventArgs
		{
			public DocumentChangeType ChangeType { get; set; }
			public T Model { get; set; }
		}

		/// <summary>
		/// Event fired when a page of data has been loaded
		/// </summary>
		public event EventHandler<QueryUpdatedArgs> Updated;
		/// <summary>
		/// Event fired when a single document (item) in the query has changed.
		/// </summary>
		public event EventHandler<DocumentChangedArgs> DocumentChanged;
		/// <summary>
		/// Event fired when an error has occured while listening.
		/// </summary>
		public event EventHandler<ErrorArgs> Errored;

		/// <summary>
		/// Controls weather we place new items that have just been added at the top of the list (if false) or the bottom (if true).
		/// </summary>
		public bool ReverseListOrder { get; set; }

		/// <summary>
		/// The default number of results to load per page.
		/// </summary>
		private const int DefaultPageSize = 25;

		/// <summary>
		/// Controls whether we get an update for each change to the collection. This is mostly for rare usecases when you don't want to process each item and manipulate the list as documents change, instead you'd rather just get notified of additions.
		/// </summary>
		public bool ReportEachChange;

		/// <summary>
		/// If true, will trigger OnDocumentChanged when we get a document modified event for a document we are currently listening to. Sometimes you will want to resort the list when this happens to account for drift between server time and client time.
		/// This will only sort locally.
		/// </summary>
		public bool SortOnDocumentUpdated { get; set; }

		public static readonly BindableProperty ItemsProperty =
			BindableProperty.Create(nameof(Items), typeof(ObservableCollection<BaseModel>), typeof(CollectionViewModel<T>), defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// The declared default is null, so reading IsFetchingPage before any assignment would fail
		/// the cast to bool; the constructor path sets it before listening.
		/// </summary>
		public static readonly BindableProperty IsFetchingPageProperty = BindableProperty.Create(nameof(IsFetchingPage), typeof(bool), typeof(CollectionViewModel<T>), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		public bool IsFetchingPage { get { return (bool)GetValue(IsFetchingPageProperty); } set { SetValue(IsFetchingPageProperty, value); } }

		public int Limit { get; set; }
		public object FieldValueToLoad { get; set; }
		public int PagesFetched { get; set; }
		public bool HasFetchedAll { get; private set; }

		IQuerySnapshot<T> CurrentPageSnapshot { get; set; }

		/// <summary>
		/// The backing ObservableCollection, use this to bind your collection views. May include "pinned items".
		/// </summary>
		/// <value>The items.</value>
		public ObservableCollection<BaseModel> Items
		{
			get => (ObservableCollection<BaseModel>)GetValue(ItemsProperty);
			set => SetValue(ItemsProperty, value);
		}

		/// <summary>
		/// A list of items that aren't included in the paginated logic, used for example to show a loading item at the top of the list, or an item you're editing.
		/// </summary>
		public System.Collections.Generic.List<BaseModel> PinnedItems { get; private set; }

		/// <summary>
		/// A list of items that didn't come from the pinned list.
		/// </summary>
		public System.Collections.Generic.IEnumerable<BaseModel> SourceItems => Items.Except(PinnedItems);

		/// <summary>
		/// Removes an item from the pinned items collection.
		/// </summary>
		public void RemovePinnedItem(BaseModel item)
		{
			// Pinned items sit at the front of Items, but a rebuild may have dropped some of them,
			// so the entry is removed from Items by reference.
			var found = PinnedItems.FirstOrDefault(i => i.Id == item.Id);
			if (found != null)
			{
				var idx = PinnedItems.IndexOf(found);
				PinnedItems.RemoveAt(idx);
				Items.Remove(found);
			}
		}

		/// <summary>
		/// Removes all pinned items from the pinned items collection.
		/// </summary>
		public void RemoveAllPinnedItems()
		{
			foreach (var pi in PinnedItems)
			{
				Items.Remove(pi);
			}
			PinnedItems.Clear();
		}

		/// <summary>
		/// Pins an item (replacing any existing pinned entry with the same id)
		/// </summary>
		public void SetPinnedItem(BaseModel item)
		{
			if (item == null)
				return;
			var found = PinnedItems.FirstOrDefault(i => i.Id == item.Id);
			if (found == null)
			{
				PinnedItems.Add(item);
				// Inserting at Count - 1 after the add keeps the new pin directly after the
				// existing pins and ahead of all query results.
				Items.Insert(PinnedItems.Count - 1, item);
			}
			else
			{
				var idx = PinnedItems.IndexOf(found);
				PinnedItems[idx] = item;
				// The guard skips the Items write when Items is shorter than the pinned list, such
				// as when a rebuild dropped a pin through LocalWhere.
				if (Items.Count > idx)
				{
					Items[idx] = item;
				}
			}
		}

		/// <summary>
		/// True if we have any pinned items
		/// </summary>
		public bool HasPinnedItems => PinnedItems.Count > 0;

		public static readonly BindableProperty IsEmptyProperty = BindableProperty.Create(nameof(IsEmpty), typeof(bool), typeof(CollectionViewModel<T>), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// True if we have no non-pinned items
		/// </summary>
		public bool IsEmpty { get { return (bool)GetValue(IsEmptyProperty); } set { SetValue(IsEmptyProperty, value); } }


		public string ExplicitPath { get; set; }
		public WhereClause[] Wheres { get; set; }
		public string OrderBy
		{
			get => orderBy;
			set
			{
				orderBy = value;
				// The property is resolved by the C# member name, so OrderBy must name a property
				// of T, not its JSON field name.
				OrderByProp = typeof(T).GetProperty(value);
			}
		}
		PropertyInfo OrderByProp { get; set; }
		public bool OrderByDescending { get; set; }
		public bool HasOrderBy => !string.IsNullOrWhiteSpace(OrderBy);

		public Func<T, bool> LocalWhere { get; set; }
		public bool SortLocally { get; set; }




		private IFirestore FirestoreInstance { get; set; }
		string orderBy;

		public CollectionViewModel(IFirestore firestoreInstance)
		{
			FirestoreInstance = firestoreInstance;
			Items = new ObservableCollection<BaseModel>();
			// Recomputing IsEmpty on every change costs a full set difference, so bulk rebuilds
			// trigger it once per item.
			Items.CollectionChanged += (sender, e) =>
			{
				// Update IsEmpty each time we modify the collection.
				IsEmpty = !Items.Except(PinnedItems).Any();
			};
			IsEmpty = true;
			// Starts empty rather than null so RestartListener can always iterate Wheres.
			Wheres = new WhereClause[0];
			PinnedItems = new System.Collections.Generic.List<BaseModel>();
			Limit = DefaultPageSize;
			ReportEachChange = true;
			// Starts at one page, so the first query loads Limit documents; with the default that
			// is 25.
			PagesFetched = 1;
		}

		public CollectionViewModel(IFirestore firestoreInstance, params WhereClause[] wheres) : this(firestoreInstance)
		{
			Wheres = wheres;
		}

		/// <summary>
		/// Called when the snapshot for our collection changes.
		/// </summary>
		void OnQueryUpdate(IQuerySnapshot<T> snapshot)
		{
			// Without per-document callbacks the whole snapshot is the only signal, so the list is
			// rebuilt from scratch.
			if (!ReportEachChange)
			{
				RebuildList(snapshot.ModelsFromData());
			}
			if (IsFetchingPage) // If we are fetching a page, the new documents don't all come through query changes, so we need to manually check for new ones.
			{
				IsFetchingPage = false;
				if (ReportEachChange)
				{
					// Only the documents not already shown are reported as added.
					foreach (var d in snapshot.Documents.Where(d => !Items.Any(i => i.Id == d.Id)))
					{
						OnDocumentChange(DocumentChangeType.Added, d);
					}
				}
				if (FieldValueToLoad != null)
				{
					// If we just loaded to a certain value let's update the page count accordingly
					PagesFetched = (int)Math.Ceiling((double)snapshot.Count / Limit);
					FieldValueToLoad = null;
				}
				else
				{
					// Fewer documents than the limit asked for means the query has no more to give.
					HasFetchedAll = SortLocally || Limit <= 0 || snapshot.Count < Limit * PagesFetched;
				}
			}
			Updated?.Invoke(this, new QueryUpdatedArgs { Snapshot = snapshot });
		}

		void AddItem(BaseModel item, int insertAt = -1)
		{
			// Items rejected by the local filter are dropped silently, including pinned items
			// during a rebuild.
			if (LocalWhere?.Invoke(item as T) == false)
				return;
			if (insertAt >= 0)
			{
				Items.Insert(insertAt, item);
			}
			else
			{
				Items.Add(item);
			}
		}

		void RebuildList(System.Collections.Generic.List<T> newItems)
		{
			// Reverse works in place, so the caller's list is also reversed.
			if (ReverseListOrder)
				newItems.Reverse();
			Items.Clear();
			foreach (var pi in PinnedItems)
			{
				AddItem(pi);
			}
			foreach (var ni in newItems)
			{
				if (SortLocally)
				{
					InsertSorted(ni, GetOrderByComparator(ni));
				}
				else
				{
					AddItem(ni);
				}
			}
		}

		IComparable GetOrderByComparator(BaseModel model)
		{
			if (!HasOrderBy || model == null)
				return null;
			// Returns null when no order is set, which makes InsertSorted fall back to appending.
			return (IComparable)Convert.ChangeType(OrderByProp.GetValue(model), OrderByProp.PropertyType);
		}

		void InsertSorted(BaseModel model, IComparable sortVal)
		{
			if (!HasOrderBy)
			{
				AddItem(model);
				return;
			}

			// this method is mostly useful in the case where we are adding individual documents to the collection, for each change (add/remove) to the query.
			// this has to be fast so we do it manually.
			System.Collections.Generic.IEnumerable<BaseModel> items;
			int idx;
			int dir;
			// In reverse order, the scan starts from the end of the unpinned items and walks
			// backwards, so an insert lands relative to the last item seen.
			if (ReverseListOrder)
			{
				items = SourceItems.Reverse();
				idx = Math.Max(Items.Count - PinnedItems.Count, 0);
				dir = -1;
			}
			else
			{
				items = SourceItems;
				idx = 0;
				dir = 1;
			}
			var didInsert = false;
			foreach (var existing in items)
			{
				var existingVal = GetOrderByComparator(existing);
				var comp = sortVal.CompareTo(existingVal);
				// The new item goes before the first existing item it should precede; equal values
				// fall through so newer equals land after older ones.
				if ((OrderByDescending && comp > 0) ||
					(!OrderByDescending && comp < 0))
				{
					AddItem(model, PinnedItems.Count + idx);
					didInsert = true;
					break;
				}
				idx += dir;
				// Clamped so a reverse scan past the first unpinned item inserts right after the
				// pins rather than at a negative index.
				if (idx < 0)
					idx = 0;
			}
			if (!didInsert)
			{
				var i = PinnedItems.Count + idx;
				// An index beyond the end means append, because Insert would throw.
				if (i > Items.Count)
				{
					AddItem(model);
				}
				else
				{
					AddItem(model, i);
				}
			}
		}

		string JustAddedId { get; set; }
		void OnDocumentChange(DocumentChangeType changeType, IDocumentSnapshot<T> snap)
		{
			var model = snap.ModelFromData();
			if (model == null)
				return;
			// While a page loads, per-document events are ignored and OnQueryUpdate reconciles new
			// documents afterwards.
			if (IsFetchingPage) // We repoll the list in the event of a new limit and get all changes since the last query
				return;
			var old = Items.FirstOrDefault(p => p.Id == model.Id);
			var sortVal = GetOrderByComparator(model);
			switch (changeType)
			{
				case DocumentChangeType.Added:
					if (sortVal is DateTime)
					{
						var dt = (DateTime)sortVal;
						// A minimum DateTime sort value is treated as a pending server timestamp;
						// the item is held back until the follow-up modification arrives with the
						// real value.
						if (dt == DateTime.MinValue)
						{
							// This is a sorted query and we're getting a doc with offline insertion
							JustAddedId = model.Id;
							return;
						}
					}

					UpsertItem(old, model, sortVal);
					break;

				case DocumentChangeType.Removed:
					if (old != null)
					{
						Items.Remove(old);
					}
					break;

				case DocumentChangeType.Modified:
					if (JustAddedId == model.Id)
					{
						// The held-back document is reported to listeners as an addition, not a
						// modification, once its real timestamp arrives.
						changeType = DocumentChangeType.Added;
						JustAddedId = null;
					}
					UpsertItem(old, model, sortVal);
					break;
			}
			DocumentChanged?.Invoke(this, new DocumentChangedArgs { ChangeType = changeType, Model = model });
		}

		/// <summary>
		/// Updates an item in the collection (will also remove and add in the correct place if local sorting is enabled and the sort key is changed)
		/// </summary>
		public void UpdateItem(BaseModel model)
		{
			// Pinned items are matched by id and updated in place, never re-sorted.
			if (PinnedItems.FirstOrDefault(p => p.Id == model.Id) != null)
			{
				SetPinnedItem(model);
			}
			else
			{
				var old = Items.FirstOrDefault(p => p.Id == model.Id);
				var sortVal = GetOrderByComparator(model);
				UpsertItem(old, model, sortVal);
			}
		}

		/// <summary>
		/// Removes an item from the collection
		/// </summary>
		public void RemoveItem(BaseModel model)
		{
			if (PinnedItems.FirstOrDefault(p => p.Id == model.Id) != null)
			{
				RemovePinnedItem(model);
			}
			else
			{
				var old = Items.FirstOrDefault(p => p.Id == model.Id);
				// If no item has that id, Remove(null) finds nothing and the list is unchanged.
				Items.Remove(old);
			}
		}

		/// <summary>
		/// Performs an update with our user-sortable list. can handle insert/update/edits or univserally.
		/// </summary>
		void UpsertItem(BaseModel oldModel, BaseModel newModel, IComparable sortVal)
		{
			if (oldModel == null)
			{
				InsertSorted(newModel, sortVal);
			}
			else
			{
				if (SortOnDocumentUpdated)
				{
					Items.Remove(oldModel);
					InsertSorted(newModel, sortVal);
				}
				else
				{
					// In-place replacement keeps the position, so a changed sort key leaves the
					// list out of order until the next rebuild.
					Items[Items.IndexOf(oldModel)] = newModel;
				}

			}
		}

		/// <summary>
		/// Starts listening to data refreshes (has no effect if already listening)
		/// </summary>
		public override void StartListening()
		{
			if (ListenerUnsubscribe != null)
				return;
			// Set again from the first page's snapshot.
			HasFetchedAll = false;
			RestartListener();
		}

		/// <summary>
		/// Stops listening to data refreshes
		/// </summary>
		public override void StopListening()
		{
			ListenerUnsubscribe?.Invoke();
			ListenerUnsubscribe = null;
		}

		/// <summary>
		/// Restarts the listener, useful after changing Limit, OrderBy, Where, etc.
		/// </summary>
		void RestartListener()
		{
			// The old listener is detached first so two snapshot streams never feed the same list.
			ListenerUnsubscribe?.Invoke();
			ListenerUnsubscribe = null;

			IQuery<T> query = FirestoreInstance.GetCollection<T>(ExplicitPath);
			foreach (var where in Wheres)
			{
				query = query.Where(where);
			}
			if (HasOrderBy && !SortLocally)
			{
				// The server is ordered by the JSON field name, so the OrderBy property must carry
				// a JsonProperty attribute or this throws.
				var attr = (JsonPropertyAttribute)Attribute.GetCustomAttribute(OrderByProp, typeof(JsonPropertyAttribute));
				query = query.OrderBy(attr.PropertyName, OrderByDescending);
			}
			// Loading back to a field value replaces the page limit for this query; OnQueryUpdate
			// then recalculates PagesFetched from the result.
			if (FieldValueToLoad != null)
			{
				query = query.EndOffset(new object[] { FieldValueToLoad }, true);
			}
			else if (Limit > 0 && !SortLocally)
			{
				// Each page re-requests everything from the start, so page 3 with the default size
				// asks for 75 documents.
				query = query.Limit(Limit * PagesFetched);
			}
			// Set before attaching so the first snapshot is handled as a page load and early
			// document events are skipped.
			IsFetchingPage = true;
			Action<DocumentChangeType, IDocumentSnapshot<T>> documentChange = ReportEachChange ? OnDocumentChange : (Action<DocumentChangeType, IDocumentSnapshot<T>>)null;

			ListenerUnsubscribe = query.AddSnapshotListener(OnQueryUpdate, documentChange, msg =>
			{
				OnError(msg);
				Errored?.Invoke(this, new ErrorArgs { Message = msg });
			});
		}

		/// <summary>
		/// Adds a page of data (has no effect if we are loading a page, or limit is 0)
		/// </summary>
		public void AddPage()
		{
			// Ignoring calls during a fetch prevents PagesFetched from jumping several pages while
			// scrolling.
			if (IsFetchingPage || Limit == 0)
				return;
			PagesFetched++;
			RestartListener();
		}

		public void FetchBackTo(object fieldValue)
		{
			if (IsFetchingPage)
				return;
			FieldValueToLoad = fieldValue;
			RestartListener();
		}

		public void Dispose()
		{
			StopListening();
		}
	}

	/// <summary>
	/// Wrapper for firestore VM for loading a single document from firestore.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class DocumentViewModel<T> : FirestoreViewModel where T : BaseModel
	{
		public class ModelUpdatedArgs : EventArgs
		{
			public T Model { get; set; }
		}
		public class SnapshotUpdatedArgs : EventArgs
		{
			public IDocumentSnapshot<T> Snapshot { get; set; }
		}
		public class ErrorArgs : EventArgs
		{
			public string Message { get; set; }
		}


		/// <summary>
		/// Event fired when the document has changed.
		/// </summary>
		public event EventHandler<ModelUpdatedArgs> Updated;
		public event EventHandler<SnapshotUpdatedArgs> SnapshotUpdated;
		public event EventHandler<ErrorArgs> Errored;

		/// <summary>
		/// If nonempty, will look under this document path ("auth_providers/guid/things"), this is useful for loading sub-collections by ID for example.
		/// </summary>
		string explicitPath;
		public string ExplicitPath
		{
			get => explicitPath;
			set
			{
				// Changing the path restarts the listener immediately, even if listening had not
				// been started yet.
				var changed = explicitPath != value;
				explicitPath = value;
				if (changed)
					RestartListener();
			}
		}

		/// <summary>
		/// The ID of the document to listen to.
		/// </summary>
		string documentId;
		public string DocumentId
		{
			get => documentId;
			set
			{
				var changed = documentId != value;
				documentId = value;
				if (changed)
					RestartListener();
			}
		}

		/// <summary>
		/// BindableProperty for the Model property. Note: you may listen for previousValue and newValue events, this may be useful if you have your page binding context be the VM and want to refresh the screen when the model changes while the screen is visible.
		/// </summary>
		public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(T), typeof(DocumentViewModel<T>), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// The currently loaded document.
		/// </summary>
		public T Model
		{
			get { return (T)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		/// <summary>
		/// Listens to the document with the id of the given model, which is used as the initial Model.
		/// </summary>
		public DocumentViewModel(IFirestore firestoreInstance, T model, string explicitPath = null) : this(firestoreInstance, model.Id, explicitPath)
		{
			Model = model;
		}

		public DocumentViewModel(IFirestore firestoreInstance, string documentId, string explicitPath = null)
		{
			FirestoreInstance = firestoreInstance;
			// The backing fields are set directly so construction does not start listening.
			this.documentId = documentId;
			this.explicitPath = explicitPath;
		}

		/// <summary>
		/// Binds an item (and all its children) to Model.[path], supplying a converter if needed.
		/// </summary>
		public void BindItem(BindableObject item, BindableProperty property, string path, IValueConverter converter = null)
		{
			// Overwrites the item's BindingContext with this VM, which children inherit, so the
			// path is always relative to Model.
			item.BindingContext = this;
			item.SetBinding(property, $"Model.{path}", converter: converter);
		}

		private IFirestore FirestoreInstance { get; set; }

		/// <summary>
		/// Called to handle document updates
		/// </summary>
		/// <param name="snap"></param>
		void OnDocumentChange(IDocumentSnapshot<T> snap)
		{
			var model = snap.ModelFromData();
			// Model is set before the events fire so handlers read the new value.
			Model = model;
			Updated?.Invoke(this, new ModelUpdatedArgs { Model = model });
			SnapshotUpdated?.Invoke(this, new SnapshotUpdatedArgs { Snapshot = snap });
		}

		/// <summary>
		/// Starts listening to data refreshes, reset all parameters before calling this.
		/// </summary>
		public override void StartListening()
		{
			if (ListenerUnsubscribe != null)
				return;
			ListenerUnsubscribe = FirestoreInstance.GetCollection<T>(ExplicitPath).GetDocument(DocumentId).AddSnapshotListener(OnDocumentChange, msg =>
			{
				OnError(msg);
				Errored?.Invoke(this, new ErrorArgs { Message = msg });
			});
		}

		/// <summary>
		/// Stops listening to data refreshes
		/// </summary>
		public override void StopListening()
		{
			ListenerUnsubscribe?.Invoke();
			ListenerUnsubscribe = null;
		}

		/// <summary>
		/// Restarts the listener
		/// </summary>
		public void RestartListener()
		{
			StopListening();
			StartListening();
		}
	}
}
