namespace Obvodor.Models.Catechism.Database
{
    public class CatechismBaseModel
    {
        public string title { get; set; }

        string formatted;
        /// <summary>
        /// Display title: the one set, else the one each subclass's constructor gives as Format.
        /// Format runs when the title is read, as the database fills the columns only after the
        /// constructor has run.
        /// </summary>
        public string formattedTitle { get => formatted ?? Format?.Invoke(); set => formatted = value; }

        protected System.Func<string> Format;
    }
}
