/*
 * Builds the catechism table of contents as one flat list. Each part is followed by its sections,
 * each section by its chapters, and each chapter by its articles, loaded from the database level
 * by level. Titles are tab-indented to show depth. A toolbar button opens SearchPage. Tapping a
 * section, chapter or article, or the part with part_id 0, opens it in InnerContentPage.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Obvodor.Models.Catechism.Database;

namespace Obvodor.Views.Catechism.Database
{
    public class TableOfContentsPage : Views.Components.ObvodorPage
    {
        public TableOfContentsPage() : base(false)
        {
            Title = Framework.i18n.Catechism;
            ToolbarItems.Add(new ToolbarItem
            {
                IconImageSource = "ic_action_search",
                Command = new Command(() => Navigation.PushAsync(new SearchPage()))
            });

            Init();
        }

        /// <summary>
        /// This is started from the constructor and is not awaited, so the constructor returns
        /// first. Content is assigned only after every query finishes, so the page has no layout
        /// until then.
        /// </summary>
        public async void Init()
        {
            StackLayout layout = new StackLayout();
            ListView catechismListView = new ListView(ListViewCachingStrategy.RecycleElement);
            Label title = new Label
            {
                Text = Framework.i18n.CatechismTitle,
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 50)
            };

            // All levels share this one list in depth-first order, so the list reads as an
            // outline.
            List<Models.Catechism.Database.CatechismBaseModel> items = new List<Models.Catechism.Database.CatechismBaseModel>();

            var parts = await App.CatechismDatabase.GetParts();

            // Queries are awaited one at a time. For example, one part with 2 sections of 3
            // chapters each makes 1 GetSections, 2 GetChapters and 6 GetArticles calls after
            // GetParts.
            foreach (Part p in parts)
            {
                var sections = await App.CatechismDatabase.GetSections(p.part_id);

                // Part 0 shows its bare title. Any other part gets a localized prefix, so part_id
                // 2 becomes "<Part> 2: <title>".
                if (p.part_id > 0)
                    p.formattedTitle = $"{Framework.i18n.Part} {p.part_id}: {p.title}";
                else
                    p.formattedTitle = p.title;

                items.Add(p);

                foreach (var section in sections)
                {
                    // The number of leading tabs encodes depth: one for sections, two for chapters
                    // and three for articles.
                    section.formattedTitle = $"\t{Framework.i18n.Section} {section.section_id}: {section.title}";
                    items.Add(section);

                    // Chapter and article lookups are keyed by the section's own part_id and
                    // section_id, plus chapter_id for articles.
                    var chapters = await App.CatechismDatabase.GetChapters(section.part_id, section.section_id);
                    foreach (var chapter in chapters)
                    {
                        chapter.formattedTitle = $"\t\t{Framework.i18n.Chapter} {chapter.chapter_id}: {chapter.title}";
                        items.Add(chapter);

                        var articles = await App.CatechismDatabase.GetArticles(section.part_id, section.section_id, chapter.chapter_id);
                        foreach (var article in articles)
                        {
                            article.formattedTitle = $"\t\t\t{Framework.i18n.Article} {article.article_id}: {article.title}";
                            items.Add(article);
                        }
                    }
                }
            }

            // The list only shows formattedTitle, so the prefixes and tabs set above are all the
            // hierarchy the user sees.
            catechismListView.ItemsSource = items;
            catechismListView.ItemTemplate = new DataTemplate(typeof(TextCell))
            {
                Bindings =
                {
                    { TextCell.TextProperty, new Binding("formattedTitle") }
                }
            };

            catechismListView.ItemTapped += (sender, e) =>
            {
                // Clearing the selection lets the same row be tapped again.
                catechismListView.SelectedItem = null;
                if (e.Item is Part) {
                    var part = (Part)e.Item;
                    // Only the part with part_id 0 navigates. Tapping any other part does nothing.
                    if (part.part_id == 0)
                        Navigation.PushAsync(new InnerContentPage((Part)e.Item));
                }
                else if (e.Item is Section)
                    Navigation.PushAsync(new InnerContentPage((Section)e.Item));
                else if (e.Item is Chapter)
                    Navigation.PushAsync(new InnerContentPage((Chapter)e.Item));
                else if (e.Item is Article)
                    Navigation.PushAsync(new InnerContentPage((Article)e.Item));
                else if (e.Item is Paragraph)
                    Navigation.PushAsync(new InnerContentPage((Paragraph)e.Item, null));
            };

            // The title label sits above the list in a vertical stack.
            layout.Children.Add(title);
            layout.Children.Add(catechismListView);

            Content = layout;
        }
    }
}
