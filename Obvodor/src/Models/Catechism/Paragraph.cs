/*
 * Firestore model for a catechism paragraph, holding a path and its text. A paragraph is read one
 * document at a time from the paragraphs collection under the current language. Writing through
 * UpsertAsync throws NotImplementedException, so instances can only be read.
 */
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Obvodor.Models.Catechism
{
    [Collection("paragraphs")]
    public class Paragraph : BaseModel
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new NotImplementedException();
        }

        public static async Task<Paragraph> GetAsync(int paragraph)
        {
            // The paragraph number becomes the document id, so paragraph 27 in language "en" is
            // read from catechism/en/paragraphs/27. ModelFromData turns the fetched data into the
            // model.
            return (await Framework.Google.Firebase.Firestore.GetCollection<Paragraph>($"catechism/{App.CurrentLanguage}/paragraphs").GetDocument(paragraph.ToString()).GetAsync()).ModelFromData();
        }
    }
}
