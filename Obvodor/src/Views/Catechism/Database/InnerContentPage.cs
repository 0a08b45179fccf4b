/*
 * Shows catechism text from the local catechism database in a WebView, for a single paragraph,
 * article, chapter, section or part. Each public constructor chains to the private one, which
 * builds the buttons and calls Init; Init lays out the page and posts Render to the main thread.
 * Render picks the narrowest level that is set, loads the levels that enclose it, assembles HTML
 * from GetHeading and GetBody, records an analytics event and loads the result. On article,
 * chapter and section pages the previous/next buttons fetch the neighbouring item by id ±1, clear
 * every level with Reset, store the new item and render again. lastArticleId and LastTitle carry
 * over between GetBody calls so that repeated article headings and paragraph titles are written
 * only once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Injections;
using Obvodor.Views.Components;
using Obvodor.Models.Catechism.Database;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Text.RegularExpressions;
using System.Net.Http;

namespace Obvodor.Views.Catechism.Database
{
    public class InnerContentPage : ObvodorPage
    {
        private Grid grid;
        private WebView webview;
        private StackLayout navigationLayout;
        private Button prevButton, nextButton;
        private Label titleLabel;

        /// <summary>
        /// Only one of these five levels is set by a constructor or a button handler. Render fills
        /// in the levels above it so that GetHeading can print the full path.
        /// </summary>
        private Models.Catechism.Database.Part part;
        private Models.Catechism.Database.Section section;
        private Models.Catechism.Database.Chapter chapter;
        private Models.Catechism.Database.Article article;
        private Models.Catechism.Database.Paragraph paragraph;

        /// <summary>
        /// Set only by the paragraph constructor. When it is not null, GetBody wraps every
        /// case-insensitive match in the paragraph text with a highlight span.
        /// </summary>
        private string SearchTerm;
        /// <summary>
        /// Article id of the last article heading written. GetBody compares each paragraph's
        /// article_id against it and writes a new h4 only when the id changes.
        /// </summary>
        private int lastArticleId;
        /// <summary>
        /// Last paragraph title written as an h5. Consecutive paragraphs that share a title get a
        /// single heading.
        /// </summary>
        private string LastTitle;

        /// <summary>
        /// Shared setup: IsLoading stays true until the posted Render finishes. The generic button
        /// labels set here are replaced by the article, chapter and section constructors.
        /// </summary>
        private InnerContentPage() : base(false)
        {
            IsLoading = true;
            Title = i18n.Catechism;
            navigationLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            nextButton = new Button()
            {
                Text = i18n.Next,
                Margin = new Thickness(10, 0, 0, 0)
            };
            prevButton = new Button()
            {
                Text = i18n.Previous,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Init();
        }

        /// <summary>
        /// A single paragraph has no neighbours to step to, so the navigation bar is hidden.
        /// </summary>
        public InnerContentPage(Models.Catechism.Database.Paragraph paragraph, string search = null) : this()
        {
            this.paragraph = paragraph;
            SearchTerm = search;
            navigationLayout.IsVisible = false;
        }

        /// <summary>
        /// The handlers read this.article when a button is pressed, not when they are wired. After
        /// one move, the next press steps from the newly shown article.
        /// </summary>
        public InnerContentPage(Models.Catechism.Database.Article article) : this()
        {
            this.article = article;

            nextButton.Text = i18n.CatechismNextArticle;
            prevButton.Text = i18n.CatechismPrevArticle;

            nextButton.Pressed += async (s, e) => 
            {
                IsLoading = true;
                try
                {
                    // Same part, section and chapter, with the article id one higher; for example,
                    // article 4 asks for article 5. A null result means there is no such article,
                    // and the page stays as it is.
                    var newArticle = await App.CatechismDatabase.GetArticle(this.article.part_id, this.article.section_id, this.article.chapter_id, this.article.article_id + 1);
                    if (newArticle != null)
                    {
                        // Reset comes before the assignment so that Render's if-chain lands on the
                        // article branch. Any level the new article lacks (id 0) stays null
                        // instead of keeping the old article's value.
                        Reset();
                        this.article = newArticle;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
            prevButton.Pressed += async (s, e) => 
            {
                IsLoading = true;
                try
                {
                    var newArticle = await App.CatechismDatabase.GetArticle(this.article.part_id, this.article.section_id, this.article.chapter_id, this.article.article_id - 1);
                    if (newArticle != null)
                    {
                        Reset();
                        this.article = newArticle;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
        }

        /// <summary>
        /// Same previous/next scheme as the article constructor, one level up: chapter_id ±1 within
        /// the same part and section.
        /// </summary>
        public InnerContentPage(Models.Catechism.Database.Chapter chapter) : this()
        {
            this.chapter = chapter;

            nextButton.Text = i18n.CatechismNextChapter;
            prevButton.Text = i18n.CatechismPrevChapter;

            nextButton.Pressed += async (s, e) =>
            {
                IsLoading = true;
                try
                {
                    var newChapter = await App.CatechismDatabase.GetChapter(this.chapter.part_id, this.chapter.section_id, this.chapter.chapter_id + 1);
                    if (newChapter != null)
                    {
                        Reset();
                        this.chapter = newChapter;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
            prevButton.Pressed += async (s, e) =>
            {
                IsLoading = true;
                try
                {
                    var newChapter = await App.CatechismDatabase.GetChapter(this.chapter.part_id, this.chapter.section_id, this.chapter.chapter_id - 1);
                    if (newChapter != null)
                    {
                        Reset();
                        this.chapter = newChapter;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
        }

        /// <summary>
        /// Section navigation steps section_id ±1 within the same part.
        /// </summary>
        public InnerContentPage(Models.Catechism.Database.Section section) : this()
        {
            this.section = section;

            nextButton.Text = i18n.CatechismNextSection;
            prevButton.Text = i18n.CatechismPrevSection;

            nextButton.Pressed += async (s, e) =>
            {
                IsLoading = true;
                try
                {
                    var newSection = await App.CatechismDatabase.GetSection(this.section.part_id, this.section.section_id + 1);
                    if (newSection != null)
                    {
                        Reset();
                        this.section = newSection;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
            prevButton.Pressed += async (s, e) =>
            {
                IsLoading = true;
                try
                {
                    var newSection = await App.CatechismDatabase.GetSection(this.section.part_id, this.section.section_id - 1);
                    if (newSection != null)
                    {
                        Reset();
                        this.section = newSection;
                        await Render();
                    }
                }
                catch
                {

                }
                IsLoading = false;
            };
        }

        /// <summary>
        /// A whole part has no previous/next buttons, so the navigation bar is hidden.
        /// </summary>
        public InnerContentPage(Models.Catechism.Database.Part part) : this()
        {
            this.part = part;
            navigationLayout.IsVisible = false;
        }

        /// <summary>
        /// Uses navigationLayout and the buttons, so it must run after the private constructor has
        /// created them.
        /// </summary>
        public void Init()
        {
            this.grid = new Grid();

            webview = new WebView();

            titleLabel = new Label();

            // Row 0 sizes to the navigation bar, and row 1 gives all remaining height to the
            // WebView.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            navigationLayout.Children.Add(prevButton);
            navigationLayout.Children.Add(titleLabel);
            navigationLayout.Children.Add(nextButton);

            grid.Children.Add(navigationLayout, 0, 0);
            grid.Children.Add(webview, 0, 1);

            // Posted rather than called directly. The public constructors store the model only
            // after this() returns, and Render needs that model.
            Device.BeginInvokeOnMainThread(async () => {
                await Render();
                IsLoading = false;
            });

            Content = grid;
        }

        /// <summary>
        /// Checks the levels from narrowest to widest and uses the first one that is set. Each
        /// branch fills in the wider levels, so a narrower check must come first or an already
        /// filled part would win. It always returns true.
        /// </summary>
        private async Task<bool> Render()
        {
            var paragraphs = new List<Models.Catechism.Database.Paragraph>();
            string body = "";
            Dictionary<string, dynamic> trackingParameters = null;

            if (paragraph != null)
            {
                Title = $"{i18n.Paragraph} {paragraph.paragraph_id}";

                // An id of 0 means the paragraph sits outside that level. The field then stays
                // null and GetHeading leaves that heading out. The part is always loaded.
                if (paragraph.article_id > 0)
                {
                    article = await App.CatechismDatabase.GetArticle(paragraph.part_id, paragraph.section_id, paragraph.chapter_id, paragraph.article_id);
                }
                if (paragraph.chapter_id > 0)
                {
                    chapter = await App.CatechismDatabase.GetChapter(paragraph.part_id, paragraph.section_id, paragraph.chapter_id);
                }
                if (paragraph.section_id > 0)
                {
                    section = await App.CatechismDatabase.GetSection(paragraph.part_id, paragraph.section_id);
                }
                part = await App.CatechismDatabase.GetPart(paragraph.part_id);

                body += GetHeading();
                body += await GetBody(new List<Models.Catechism.Database.Paragraph> { paragraph });

                trackingParameters = new Dictionary<string, dynamic> {
                    { "title", paragraph.title },
                    { "part", paragraph.part_id },
                    { "section", paragraph.section_id },
                    { "chapter", paragraph.chapter_id },
                    { "article", paragraph.article_id },
                    { "paragraph", paragraph.paragraph_id }
                };
            }
            else if (article != null)
            {
                Title = article.title ?? "";
                // Marks this article as already headed. GetBody then skips its h4, which
                // GetHeading has just written.
                lastArticleId = article.article_id;

                if (article.chapter_id > 0)
                {
                    chapter = await App.CatechismDatabase.GetChapter(article.part_id,article.section_id, article.chapter_id);
                }
                if (article.section_id > 0)
                {
                    section = await App.CatechismDatabase.GetSection(article.part_id, article.section_id);
                }
                part = await App.CatechismDatabase.GetPart(article.part_id);

                body += GetHeading();

                // All paragraphs of this one article, which GetBody renders in the order returned.
                paragraphs = await App.CatechismDatabase.GetParagraphs(article.part_id,article.section_id, article.chapter_id, article.article_id);
                body += await GetBody(paragraphs);

                trackingParameters = new Dictionary<string, dynamic> {
                    { "title", article.title },
                    { "part", article.part_id },
                    { "section", article.section_id },
                    { "chapter", article.chapter_id },
                    { "article", article.article_id }
                };
            }
            else if (chapter != null)
            {
                Title = chapter.title ?? "";

                if (chapter.section_id > 0)
                {
                    section = await App.CatechismDatabase.GetSection(chapter.part_id, chapter.section_id);
                }
                part = await App.CatechismDatabase.GetPart(chapter.part_id);

                body += GetHeading();

                // A chapter can span several articles. GetBody inserts an article heading each
                // time article_id changes; for example, ids 1, 1, 2 give a heading before the
                // first and the third paragraph.
                paragraphs = await App.CatechismDatabase.GetParagraphs(chapter.part_id, chapter.section_id, chapter.chapter_id);
                body += await GetBody(paragraphs);

                trackingParameters = new Dictionary<string, dynamic> {
                    { "title", chapter.title },
                    { "part", chapter.part_id },
                    { "section", chapter.section_id },
                    { "chapter", chapter.chapter_id }
                };
            }
            else if (section != null)
            {
                Title = section.title ?? "";

                part = await App.CatechismDatabase.GetPart(section.part_id);

                body += GetHeading();


                paragraphs = await App.CatechismDatabase.GetParagraphs(section.part_id, section.section_id);
                body += await GetBody(paragraphs);

                trackingParameters = new Dictionary<string, dynamic> {
                    { "title", section.title },
                    { "part", section.part_id },
                    { "section", section.section_id }
                };
            }
            else if (part != null)
            {
                Title = part.title ?? "";

                body += GetHeading();

                paragraphs = await App.CatechismDatabase.GetParagraphs(part.part_id);
                // Caps a part at its first 50 paragraphs: 120 paragraphs give 50, and 30 give all
                // 30.
                paragraphs = paragraphs.GetRange(0, paragraphs.Count > 50 ? 50 : paragraphs.Count);
                body += await GetBody(paragraphs);

                trackingParameters = new Dictionary<string, dynamic> {
                    { "title", part.title },
                    { "part", part.part_id }
                };
            }

            // trackingParameters stays null only when no level is set. In that case no event is
            // sent and the body is empty.
            if (trackingParameters != null)
            {
                Analytics.TrackEvent("catechism_read", trackingParameters);
            }

            var htmlSource = new HtmlWebViewSource();
            // The base URL lets the relative default.css and default.js references below resolve.
            htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();

            htmlSource.Html = $@"
                <html>
                    <head>
                        <link rel='stylesheet' type='text/css' href='default.css'/>
                        <script type='text/javascript' src='default.js'></script>
                    </head>
                    <body>
                        {body}
                    </body>
                </html>";

            webview.Source = htmlSource;

            return true;
        }

        /// <summary>
        /// Writes one heading per level that is set, h1 to h4, each numbered with its dotted path.
        /// For example, part 1, section 2, chapter 3, article 4 gives "1.2.3.4." on the h4. A
        /// missing section or chapter leaves its number blank, as in "1..3." for a chapter directly
        /// under a part.
        /// </summary>
        private string GetHeading()
        {
            var heading = "";

            if (part != null)
            {
                heading += $"<h1 class='part'>{part.part_id}. {part.title}</h1>";
            }
            if (section != null)
            {
                heading += $"<h2 class='section'>{part.part_id}.{section.section_id}. {section.title}</h2>";
            }
            if (chapter != null)
            {
                heading += $"<h3 class='chapter'>{part.part_id}.{section?.section_id}.{chapter.chapter_id}. {chapter.title}</h3>";
            }
            if (article != null)
            {
                heading += $"<h4 class='article'>{part.part_id}.{section?.section_id}.{chapter?.chapter_id}.{article.article_id}. {article.title}</h4>";
            }

            return heading;
        }

        /// <summary>
        /// For each paragraph, in list order, it writes an article h4 when the article changes,
        /// then an h5 when the title changes, then a p element tagged with data-paragraph-id. The p
        /// holds a number span, the text (highlighted when SearchTerm is set) and an optional
        /// subtext span.
        /// </summary>
        private async Task<string> GetBody(List<Models.Catechism.Database.Paragraph> paragraphs)
        {
            var body = "";

            foreach (var p in paragraphs)
            {
                if (p.article_id != lastArticleId)
                {
                    try
                    {
                        // If this lookup throws, the heading is left out. lastArticleId is still
                        // updated below, so the next paragraphs of that article do not retry.
                        var pArticle = await App.CatechismDatabase.GetArticle(p.part_id, p.section_id, p.chapter_id, p.article_id);
                        body += $"<h4 class='article'>{p.part_id}.{p.section_id}.{p.chapter_id}.{p.article_id}. {pArticle.title}</h4>";
                    }
                    catch
                    {     
                    }
                    lastArticleId = p.article_id;
                }

                // A null title neither writes a heading nor resets LastTitle, so the titles A,
                // null, A produce a single heading.
                if (p.title != null && p.title != LastTitle)
                {
                    body += "<h5 class='title'>" + p.title +"</h5>";
                    LastTitle = p.title;
                }

                body += $"<p class='paragraph' data-paragraph-id='{p.paragraph_id}'>";
                body += $"<span class='number'>{p.paragraph_id}</span>";

                if (SearchTerm != null)
                {
                    // Regex.Escape makes the search term literal. With IgnoreCase, "grace" also
                    // matches "Grace", and $1 keeps the matched text's own casing inside the
                    // highlight span.
                    body += Regex.Replace(p.text, @"(" + Regex.Escape(SearchTerm) + @")", @"<span class='highlight'>$1</span>", RegexOptions.IgnoreCase);
                }
                else
                {
                    body += p.text;
                }

                if (p.subtext != null)
                {
                    body += "<span class='subtext'>" + p.subtext + "</span>";
                }
                
                body += "</p>";
            }

            return body;
        }

        /// <summary>
        /// Clears all five levels so that the next Render sees only the level assigned after this
        /// call. SearchTerm, lastArticleId and LastTitle are kept.
        /// </summary>
        private void Reset()
        {
            part = null;
            section = null;
            chapter = null;
            article = null;
            paragraph = null;
        }
    }
}
