namespace Obvodor.Models.Catechism.Database
{
    public class CatechismBaseModel
    {
        public string title { get; set; }

        /// <summary>
        /// Display title; each subclass sets it in its constructor.
        /// </summary>
        public string formattedTitle { get; set; }
    }
}
