/*
 * Stacks one profile question above its answer, both centred. The field title is shown in bold and
 * the answer in a LinkableLabel with AllowUrls on. The field passed in is kept in ThisField so
 * callers can tell which question the block shows.
 */
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
  public class ProfileFieldInfo : StackLayout
  {
    public ProfileField ThisField { get; set; }
    public StatusLabel Name { get; set; }
    public LinkableLabel AnswerLabel { get; set; }

    public ProfileFieldInfo(ProfileField field, string answer)
    {
      ThisField = field;

      Name = new StatusLabel(null)
      {
        Text = field.Title,
        FontAttributes = FontAttributes.Bold,
        HorizontalTextAlignment = TextAlignment.Center
      };
      Children.Add(Name);

      AnswerLabel = new LinkableLabel
      {
        Text = answer,
        HorizontalTextAlignment = TextAlignment.Center,
        AllowUrls = true
      };

      // A null or empty answer becomes a single space, so a required but unanswered field still
      // gets an answer label with text.
      if (string.IsNullOrEmpty(answer))
      {
        AnswerLabel.Text = " ";
      }

      Children.Add(AnswerLabel);
    }

  }
}
