/*
 * Holds one user's confession record for JSON serialization and data binding: a timestamp,
 * selected ids, notes and an examination id, plus display values derived from them. Setters raise
 * PropertyChanged for the derived properties so bound views refresh, and JsonIgnore keeps the
 * derived members out of the JSON.
 */
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obvodor.Models
{
	public class UserConfession: INotifyPropertyChanged
	{
		private DateTime confessedAt;
		[JsonProperty("confessedAt")]
		public DateTime ConfessedAt
		{
			get => confessedAt;
			set
			{
				if (confessedAt != value)
				{
					confessedAt = value;
					// Only DaysSinceLast is announced, because its text is computed from this
					// timestamp.
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DaysSinceLast)));
				}
			}
		}

		private ObservableCollection<string> selectionIds;
		[JsonProperty("selectionIds")]
		public ObservableCollection<string> SelectionIds
		{
			get => BaseModel.GetOrInit(ref selectionIds);
			set => selectionIds = value;
		}

		[JsonProperty("notes")]
		public string Notes { get; set; }

		[JsonIgnore]
		public bool IsIntroVisible => string.IsNullOrEmpty(ExaminationId);

		private string examinationId;
		[JsonProperty("examinationId")]
		public string ExaminationId
		{
			get => examinationId;
			set
			{
				if (examinationId != value)
				{
					examinationId = value;
					// IsIntroVisible is computed from this value, so both names are announced; it
					// is true while the id is null or empty.
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsIntroVisible)));
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExaminationId)));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[JsonIgnore]
		public string DaysSinceLast
		{
			get
			{
				// TimeSpan.Days counts whole days and drops the remainder: 36 hours ago gives 1
				// and the singular suffix, while 48 hours gives 2.
				var d = (DateTime.Now - ConfessedAt).Days;
				if (d == 1)
				{
					return $"{d}{Framework.i18n.DaySinceMyLastConfession}";
				}
				else
				{
					return $"{d}{Framework.i18n.DaysSinceMyLastConfession}";
				}
			}
		}

		[JsonIgnore]
		public IEnumerable<Confession.Option> SelectedOptions { get; set; }
	}
}
