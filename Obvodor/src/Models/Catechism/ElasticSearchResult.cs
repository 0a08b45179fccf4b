/*
 * Sets up a catechism search for the signed-in user. The constructor stamps the user's id and
 * gives the object a new Firestore id. It then builds the request, whose index depends on the app
 * language.
 */
using Obvodor.Framework.Elasticsearch;
using Obvodor.Framework.Elasticsearch.Query;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using System;

namespace Obvodor.Models.Catechism
{
    public class ElasticSearchResult : Search<BaseQuery, Paragraph>
    {
        public ElasticSearchResult(string query)
        {
            UserId = App.State.AuthUser.Id;
            SetId<ElasticSearchResult>(Framework.Google.Firebase.Firestore.GenerateUid(), null);

            // Language "es" searches the catechism index. Every other language searches
            // catechism-en.
            Request = new SearchRequest
            {
                Index = App.CurrentLanguage == "es" ? "catechism" : "catechism-en",
                Query = query
            };
        }
    }
}
