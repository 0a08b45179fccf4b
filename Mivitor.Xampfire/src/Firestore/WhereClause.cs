/*
 * Holds one query filter: a field name, a comparator string and the value to compare against.
 */
namespace Mivitor.Xampfire.Firestore
{
	public class WhereClause
	{
		public string Field { get; set; }
		public string Comparator { get; set; }
		public object Value { get; set; }

		public WhereClause(string field, string comparator, object value)
		{
			Field = field;
			Comparator = comparator;
			Value = value;
		}
	}
}
