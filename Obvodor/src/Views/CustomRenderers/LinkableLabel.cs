using System.Collections.Generic;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// Label whose text holds links: Bible and catechism references, deep links and, with
    /// AllowUrls, web, mail and phone addresses. The links come from TaggedText when it is set,
    /// and from the text itself when RefreshOnTextChange is on. A tap opens the link through
    /// App.OnLocalDeepLinkReceived (outside links go on to the browser), after asking which one
    /// when there are several. LongPressCommand is run by the platform renderer.
    /// </summary>
    public class LinkableLabel : Label
    {
        public static readonly BindableProperty TaggedTextProperty =
            BindableProperty.Create(nameof(TaggedText), typeof(TaggedText), typeof(LinkableLabel), null,
                propertyChanged: (b, o, n) => ((LinkableLabel)b).SetLinks(((TaggedText)n)?.Tags));

        public static readonly BindableProperty CustomLinksProperty =
            BindableProperty.Create(nameof(CustomLinks), typeof(Dictionary<string, string>), typeof(LinkableLabel), null,
                propertyChanged: (b, o, n) => ((LinkableLabel)b).ParseLinks());

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.Create(nameof(LongPressCommand), typeof(Command), typeof(LinkableLabel), null);

        public TaggedText TaggedText
        {
            get => (TaggedText)GetValue(TaggedTextProperty);
            set => SetValue(TaggedTextProperty, value);
        }

        public Dictionary<string, string> CustomLinks
        {
            get => (Dictionary<string, string>)GetValue(CustomLinksProperty);
            set => SetValue(CustomLinksProperty, value);
        }

        public Command LongPressCommand
        {
            get => (Command)GetValue(LongPressCommandProperty);
            set => SetValue(LongPressCommandProperty, value);
        }

        public bool AllowUrls { get; set; }

        public bool RefreshOnTextChange { get; set; } = true;

        public List<TagIndex> Links { get; private set; } = new List<TagIndex>();

        TapGestureRecognizer LinkTap { get; }

        public LinkableLabel()
        {
            LinkTap = new TapGestureRecognizer { Command = new Command(OpenLink) };
        }

        /// <summary>
        /// The text as the renderer shows it: a markdown link reads as its name, the span its
        /// tag covers.
        /// </summary>
        public override string UpdateFormsText(string source, TextTransform textTransform) =>
            base.UpdateFormsText(TagIndex.StripMarkdown(source), textTransform);

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TextProperty.PropertyName)
            {
                ParseLinks();
            }
        }

        void ParseLinks()
        {
            if (RefreshOnTextChange)
            {
                SetLinks(TagIndex.ParseTags(Text, AllowUrls, customLinks: CustomLinks));
            }
        }

        void SetLinks(List<TagIndex> links)
        {
            Links = links ?? new List<TagIndex>();
            GestureRecognizers.Remove(LinkTap);
            if (Links.Any())
            {
                GestureRecognizers.Add(LinkTap);
            }
        }

        async void OpenLink()
        {
            var link = Links.FirstOrDefault();
            if (Links.Count > 1)
            {
                var tag = await App.Instance.MainPage.DisplayActionSheet(null, i18n.Cancel, null, Links.Select(l => l.Tag).ToArray());
                link = Links.FirstOrDefault(l => l.Tag == tag);
            }
            if (link?.DeepLinkUrl != null)
            {
                App.OnLocalDeepLinkReceived(link.DeepLinkUrl);
            }
        }
    }
}
