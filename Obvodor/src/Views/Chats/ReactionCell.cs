/*
 * Displays one Reaction in a list: the ContentCell base binds the user thumbnail, user name and
 * CreatedAt timestamp, and the body shows the reaction Type after PrintReaction converts it.
 */
using Obvodor.Framework;
using Obvodor.Models.Chats;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
    public class ReactionCell : ContentCell
    {
        Label DetailLabel { get; set; }
        public ReactionCell() : base(new Binding(nameof(Reaction.UserThumbnail)),
                                     new Binding(nameof(Reaction.UserName)),
                                    nameof(Reaction.CreatedAt))
        {
            DetailLabel = new Label();
            DetailLabel.SetBinding(Label.TextProperty, nameof(Reaction.Type), converter: new MutateConverter<string, string>(PrintReaction));
            DetailLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");
            BodyView.Content = DetailLabel;
        }

        /// <summary>
        /// A null title gives false; otherwise the prefix is compared with the current culture's
        /// rules.
        /// </summary>
        static bool IsMessage(string title) => title?.StartsWith(i18n.Message, StringComparison.CurrentCulture) ?? false;
        string PrintReaction(string type)
        {
            // The pinned message row built by ReactionActivityPage starts with i18n.Message, so
            // its text is shown as-is.
            if (IsMessage(type))
            {
                return $"{type}";
            }
            // Only "Heart" maps to a symbol; any other type, such as "Like", prints an empty
            // string.
            switch (type)
            {
                case "Heart":
                    return "❤️";
                default:
                    return "";
            }
        }
    }
}
