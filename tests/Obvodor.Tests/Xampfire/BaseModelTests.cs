/*
 * Checks how BaseModel builds document ids and paths from a model's collection attribute or from
 * an explicit path, and how it encodes a path into one slash-free string and back.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using CollectionAttribute = Mivitor.Xampfire.Injections.Firebase.Firestore.CollectionAttribute;
using Xunit;

namespace Obvodor.Tests.Xampfire
{
    public class BaseModelTests
    {
        /// <summary>
        /// The Xampfire CollectionAttribute, aliased above, names the model's collection;
        /// UpsertAsync does nothing, so no store is touched.
        /// </summary>
        [Collection("people")]
        class Person : BaseModel
        {
            public override Task UpsertAsync(bool overwrite = false) => Task.CompletedTask;
        }

        [Fact]
        public void IdAndPathFollowTheCollectionAttributeOrTheExplicitPath()
        {
            Assert.Equal("people", BaseModel.GetCollectionName<Person>());

            var person = BaseModel.New<Person>("p1");
            Assert.Equal("p1", person.Id);
            Assert.Equal("people/p1", person.DocRefPath);

            // An explicit collection path gets the id appended, unless the path already ends with
            // that id.
            var nested = BaseModel.New<Person>("p2", "groups/g1/people");
            Assert.Equal("groups/g1/people/p2", nested.DocRefPath);

            var ending = BaseModel.New<Person>("p3", "groups/g1/people/p3");
            Assert.Equal("groups/g1/people/p3", ending.DocRefPath);

            var set = new Person { Id = "p4" };
            Assert.Equal("people/p4", set.DocRefPath);
        }

        [Fact]
        public void EncodedDocRefPathDecodesBack()
        {
            var person = BaseModel.New<Person>("a.b", "groups/g.1/people");

            // Slashes become bars and dots become bullets; DecodeDocRefPath reverses both.
            Assert.Equal("groups|g•1|people|a•b", person.EncodedDocRefPath);
            Assert.Equal("groups/g.1/people/a.b", BaseModel.DecodeDocRefPath(person.EncodedDocRefPath));
        }
    }
}
