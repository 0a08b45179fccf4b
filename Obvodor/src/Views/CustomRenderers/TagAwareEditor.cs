/*
 * Extends the editor with inline autocompletion for tags, Bible references and catechism
 * paragraphs, shown through the owning AutocompletePage. A selection change clears the list,
 * inspects the text before the caret to choose what to offer, and recomputes which parsed tag
 * holds the caret. A tapped list item is routed by its type to a method that splices the chosen
 * value into Text and moves the caret past it. Tag ranges are refreshed only by UpdateTags, so the
 * caret lookups see the text as of its last call.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Xamarin.Forms;
using Obvodor.Views.Components;
using Obvodor.Models;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models.Bible;

namespace Obvodor.Views.CustomRenderers
{
    public class TagAwareEditor : Editor
    {
		public static readonly BindableProperty SelectionProperty =
			BindableProperty.Create("Selection", typeof(TextSelection), typeof(TagAwareEditor), null, BindingMode.TwoWay, null, null, null);

		public static readonly BindableProperty HintsProperty =
			BindableProperty.Create("Hints", typeof(List<string>), typeof(HintBar), null, BindingMode.TwoWay, null, null, null);

		public static readonly BindableProperty IgnoreKeyboardDismissProperty =
			BindableProperty.Create("IgnoreKeyboardDismiss", typeof(bool), typeof(HintBar), null, BindingMode.TwoWay, null, null, null);

		public static readonly BindableProperty AllowUrlsProperty =
			BindableProperty.Create("AllowUrls", typeof(bool), typeof(TagAwareEditor), null, BindingMode.TwoWay, null, null, null);

		public class TagResult
		{
			public string Title { get; set; }
			public string Subtitle { get; set; }
			public string MentionId { get; set; }
		}

		public Dictionary<string, string> CustomLinks = null;
		public string Language { get; set; }
		public event EventHandler SelectionChanged;
		public TextSelection Selection
		{
			get { return (TextSelection)GetValue(SelectionProperty); }
			set { SetValue(SelectionProperty, value); }
		}
		/// <summary>
		/// A caret or a highlighted range; an omitted or negative end collapses it to a caret at
		/// start, so new TextSelection(5) is 5..5.
		/// </summary>
		public class TextSelection
		{
			public TextSelection(int start, int end = -1) {
				Start = start;
				End = (end < 0) ? start : end;
			}
			public int Start { get; set; }
			public int End { get; set; }
			public int Length
			{
				get
				{
					// Never negative: a reversed range such as 8..5 reports 0.
					return Math.Max(End - Start, 0);
				}
			}
			public bool IsHighlighting
			{
				get
				{
					return End > Start;
				}
			}
		}
		public List<string> Hints
		{
			get { return (List<string>)GetValue(HintsProperty); }
			set { SetValue(HintsProperty, value); }
		}
		
		public bool AllowUrls
		{
			get { return (bool)GetValue(AllowUrlsProperty); }
			set { SetValue(AllowUrlsProperty, value); }
		}

		public bool IgnoreKeyboardDismiss
		{
			get { return (bool)GetValue(IgnoreKeyboardDismissProperty); }
			set { SetValue(IgnoreKeyboardDismissProperty, value); }
		}
		
		public bool ShowAutocompleteResultsAbove { get; set; } = false;

		/// <summary>
		/// Vertical screen position handed to the page for the results list: just below the editor,
		/// or a fixed 200 units above its top when ShowAutocompleteResultsAbove is set.
		/// </summary>
		private double AutocompleteOffset {
			get
			{
				if (!ShowAutocompleteResultsAbove)
				{
					return this.ScreenPosition().Y + Height;
				}
				else
				{
					return this.ScreenPosition().Y - 200;
				}
			}
		}

		Dictionary<string, IEnumerable<TagResult>> TagResults { get; set; }

		private TagIndex activeTag = null;
        private const int MaxResults = 3;

        public event EventHandler SelectionChangesStarted;

        public event EventHandler SelectionChangesStopped;

        public TagIndex ActiveTag
		{
			get { return activeTag; }
			private set
			{
				// When no tag is active the null-conditional yields null, so any value is stored;
				// otherwise a value is stored only when IsEqual reports a different tag, and only
				// a non-null one reaches OnEnterTag.
				if ( (this.activeTag?.IsEqual(value)) != true)
				{
					this.activeTag = value;
					if (value != null)
					{
						OnEnterTag(value);
					}
				}
			}
		}
		public EventHandler<TagEventArgs> EnterTag;
		private void OnEnterTag(TagIndex tag)
		{

		}
		public EventHandler LeaveTag;

		public AutocompletePage ThisPage { get; set; }

		public List<TagIndex> Tags { get; private set; }

		public List<TagIndex> AllTags
		{
			get
			{
				// Parses the current text on every read, without global deep links, unlike the
				// Tags list kept by UpdateTags.
				return TagIndex.ParseTags(this.Text, AllowUrls, false, CustomLinks, Language);
			}
		}

		public TagAwareEditor(AutocompletePage page)
		{
			this.ThisPage = page;

			// Defaults
			this.BackgroundColor = Color.Transparent;
			this.SetDynamicResource(Editor.TextColorProperty, "SecondaryTextColor");
			this.Keyboard = Keyboard.Create(KeyboardFlags.All);
            Tags = new List<TagIndex>();
            TagResults = new Dictionary<string, IEnumerable<TagResult>>();

            this.MaxLength = 1000;     

            // The page is dereferenced here, so it must not be null; taps on its list are
            // dispatched by item type to the insertion methods below.
            this.ThisPage.AutocompleteList.ItemTapped += (sender, e) => {
                var result = e.Item as TagResult;
                if (result != null)
                {
                    TagSelected(result.Title);
                }

                var chapter = e.Item as Chapter;
                if (chapter != null)
                {
					// Catechism paragraphs and Bible chapters both arrive as Chapter items, so the
					// panel title set by SetAutocompleteResults tells them apart.
					if (ThisPage.AutocompleteTitle.Text == i18n.Paragraph)
					{
						this.CatechismParagraphSelected(chapter);
					}
					else
					{
						this.BibleChapterSelected(chapter);
					}
					
                }

				var verse = e.Item as Verse;
				if (verse != null)
				{                    
					// The Verse title marks a first verse, which gets a colon; the VerseEnd title
					// marks the end of a range, which gets a dash.
					this.BibleVerseSelected(verse, ThisPage.AutocompleteTitle.Text == i18n.Verse);
				}
            };
		}

		public void UpdateTags()
		{
			// Re-parses the whole text with global deep links allowed; the result is the only
			// source of ranges for UpdateActiveTag and TagSelected.
			Tags = TagIndex.ParseTags(this.Text, AllowUrls, allowGlobalDeeplinks: true, customLinks: this.CustomLinks, lang: Language);
        }

		public void OnSelectionChanged()
		{
            // Clearing first means a context that matches none of the patterns leaves no stale
            // list on screen.
            SetAutocompleteResults(null);
            DetectAutocompleteResultsBuilder();
            UpdateActiveTag();
            SelectionChanged?.Invoke(this, null);
		}

        private async void DetectAutocompleteResultsBuilder()
        {
			// Nothing is suggested while a range is highlighted, or when the caret sits inside the
			// text after a non-whitespace character; a caret at the very end of the text always
			// passes the second check.
			if (Selection.IsHighlighting)
			{
				return;
			}
			if (Selection.Start < this.Text.Length && !Char.IsWhiteSpace(this.Text[Math.Max(Selection.Start-1, 0)]))
			{
				return;
			}

            // Only the text before the caret is matched; each pattern is anchored with $ and the
            // first one that matches decides the suggestions, so the order below matters.
            var txtToSelection = this.Text.Substring(0, Selection.Start);

            

            // --- catechism paragraph ---
            var catechismRegex = new Regex("(?:ccc|" + i18n.Catechism + ")$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match catechismMatch = catechismRegex.Match(txtToSelection);
            if (catechismMatch.Success)
            {
                // The keyword is matched case-insensitively, and every paragraph number from 1 to
                // the configured count is offered.
                var chapters = Enumerable.Range(1, Constants.Values.CatechismParagraphCount).Select(i => new Chapter { Number = i });
                SetAutocompleteResults(chapters, i18n.Paragraph);
                return;
            }

			// --- Bible book ---
			var bookRegex = new Regex("(?<book>" + String.Join("|", Models.Bible.Bible.BookNames) + ")$", RegexOptions.Multiline);
			Match bookMatch = bookRegex.Match(txtToSelection);
			if (bookMatch.Success)
			{
				// IndexOf is zero-based while the database numbers books from 1, hence the + 1.
				int book_num = Models.Bible.Bible.BookNames.IndexOf(bookMatch.Groups["book"].Value) + 1;
				var chapters = await App.BibleDatabase.GetChapters(book_num);
				SetAutocompleteResults(chapters, i18n.Chapter);
				return;
			}

			// --- Bible chapter ---
			var chapterRegex = new Regex("(?<book>" + String.Join("|", Models.Bible.Bible.BookNames) + ") (?<chapter>\\d+)(?<colon>:?)$", RegexOptions.Multiline);
			// Matches a book name, a space and a chapter number with an optional trailing colon,
			// such as " 3" or " 3:" after the name, and offers every verse of that chapter.
			Match chapterMatch = chapterRegex.Match(txtToSelection);
			if (chapterMatch.Success)
			{
				int book_num = Models.Bible.Bible.BookNames.IndexOf(chapterMatch.Groups["book"].Value) + 1;
				int verseCount = await App.BibleDatabase.VerseCountForChapter(book_num, int.Parse(chapterMatch.Groups["chapter"].Value));
                var verses = Enumerable.Range(1, verseCount).Select(i => new Verse { verse_num = i });
				SetAutocompleteResults(verses, i18n.Verse);
				return;
			}

            // --- Bible verse dash ---
            var chapterVerseReg = new Regex("(?<book>" + String.Join("|", Models.Bible.Bible.BookNames) + ") (?<chapter>\\d+):(?<verse>\\d+)(?<dash>-?)$", RegexOptions.Multiline);
            Match chapterVerseMatch = chapterVerseReg.Match(txtToSelection);
            if (chapterVerseMatch.Success)
            {
                int book_num = Models.Bible.Bible.BookNames.IndexOf(chapterVerseMatch.Groups["book"].Value) + 1;
                int verseCount = await App.BibleDatabase.VerseCountForChapter(book_num, int.Parse(chapterVerseMatch.Groups["chapter"].Value));
                int currentVerseNum = int.Parse(chapterVerseMatch.Groups["verse"].Value);
                // Offers only verses after the typed one as range ends: verse 16 in a chapter of
                // 36 verses gives Range(17, 20), that is 17 through 36; at the last verse nothing
                // is shown.
                if (currentVerseNum < verseCount)
                {
                    var endVerses = Enumerable.Range(currentVerseNum + 1, verseCount - currentVerseNum).Select(i => new Verse { verse_num = i });
                    SetAutocompleteResults(endVerses, i18n.VerseEnd);
                }
                return;
            }
        }

		public void SetAutocompleteResults(IEnumerable<Object> results, string title = null)
		{
			this.ThisPage.SetAutocompleteResults(results, AutocompleteOffset, title);
		}

        public void UpdateActiveTag()
		{
			bool foundActiveTag = false;
			// The first tag whose range holds the caret, both ends inclusive, becomes active; with
			// none, ActiveTag becomes null.
			foreach (var tag in Tags)
			{
				if (SelectionWithinRange(tag.Start, tag.End))
				{
					ActiveTag = tag;
					foundActiveTag = true;
					break;
				}
			}
			if (!foundActiveTag)
			{
				ActiveTag = null;
			}
        }

        public void SendClicked()
        {
            IgnoreKeyboardDismiss = false;
            this.Text = string.Empty;
        }

        private void BibleChapterSelected(Chapter chapter)
        {
            var chapterNum = chapter.Number.ToString();
            // The selection is clamped to the text length before slicing. With "John" and the
            // caret at 4, chapter 3 gives "John 3" and moves the caret to 4 + 1 + 1 = 6.
            var start = Math.Min(Selection.Start, Text.Length);
            var end = Math.Min(Selection.End, Text.Length);
            Text = Text.Substring(0, start) + " " + chapterNum + Text.Substring(end);
            Focus();
            Selection = new TextSelection(start + chapterNum.Length + 1);
        }

		private void BibleVerseSelected(Verse verse, bool firstVerse)
		{
			var verseNum = verse.verse_num.ToString();
			var start = Math.Min(Selection.Start, Text.Length);
			var end = Math.Min(Selection.End, Text.Length);
            var separator = firstVerse ? ":" : "-";
            var comp = StringComparison.CurrentCulture;
            // The check looks at the end of the whole text, not at the caret: if it already ends
            // in a colon or dash the separator is dropped, so "John 3:16-" plus verse 18 becomes
            // "John 3:16-18".
            if (Text.EndsWith(":", comp) || Text.EndsWith("-", comp))
            {
                separator = "";
            }
			Text = Text.Substring(0, start) + separator + verseNum + Text.Substring(end);
			Focus();
            // The caret lands after the separator and number, e.g. 6 + 2 + 1 = 9 when ":16"
            // follows a six-character reference.
            Selection = new TextSelection(start + verseNum.Length + separator.Length);
        }

        private void CatechismParagraphSelected(Chapter paragraph)
        {
            var paragraphNum = paragraph.Number.ToString();
            var start = Math.Min(Selection.Start, Text.Length);
            var end = Math.Min(Selection.End, Text.Length);
            // Same splice as a chapter: a space and the number replace the selection, and the
            // caret moves past both.
            Text = Text.Substring(0, start) + " " + paragraphNum + Text.Substring(end);
            Focus();
            Selection = new TextSelection(start + paragraphNum.Length + 1);
        }

        public void TagSelected(string tag)
        {
            // Finds the tag holding the caret by the same inclusive test as UpdateActiveTag; with
            // no such tag the call does nothing.
            var activeTag = Tags.FirstOrDefault(t => SelectionWithinRange(t.Start, t.End));
            if (activeTag == null)
            {
                return;
            }
            var startIndex = activeTag.Start;
            var head = Text.Substring(0, startIndex);
            var tail = Text.Substring(activeTag.End);

            
            // A space is appended only when nothing follows the tag, yet the caret is set one past
            // the title either way: "hi @jo" with a tag from 3 to 6 and title "@john" becomes "hi
            // @john " with the caret at 3 + 5 + 1 = 9.
            string maybeSpace = tail.Length > 0 ? "" : " ";
            Text = head + tag + maybeSpace + tail;
            Focus();
			Selection = new TextSelection(startIndex + tag.Length + 1);
		}

		private bool SelectionWithinRange(int start, int end)
		{
			// Inclusive on both ends: a caret at 3 or at 6 counts as inside a 3..6 range.
			return start <= Selection.Start && !(Selection.Start > end);
		}

		/// <summary>
		/// Routes a tapped item the same way as the handler attached in the constructor.
		/// </summary>
		private void AutocompleteListItemTapped(object sender, ItemTappedEventArgs e)
		{
			var result = e.Item as TagResult;
			if (result != null)
			{
				TagSelected(result.Title);
			}

			var chapter = e.Item as Chapter;
			if (chapter != null)
			{
				if (ThisPage.AutocompleteTitle.Text == i18n.Paragraph)
				{
					this.CatechismParagraphSelected(chapter);
				}
				else
				{
					this.BibleChapterSelected(chapter);
				}

			}

			var verse = e.Item as Verse;
			if (verse != null)
			{
				this.BibleVerseSelected(verse, ThisPage.AutocompleteTitle.Text == i18n.Verse);
			}
		}
	}
}
