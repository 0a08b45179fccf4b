/*
 * Marks a class with a collection name; at most one per class, and classes only.
 */
using System;

namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class CollectionAttribute : Attribute
	{
		public string CollectionName { get; set; }
		public CollectionAttribute(string name)
		{
			CollectionName = name;
		}
	}
}
