/*
 * Builds a lookup of access entries keyed by entity id from a raw map of permission data, quietly
 * skipping entries without the expected shape.
 */
using System;
using System.Collections.Generic;
namespace Obvodor.Models
{
	public class UserPermissions
	{
		public Dictionary<string, Access> Accesses { get; set; }

		/// <summary>
		/// Returns null for an unknown id; a null entityId throws from the dictionary.
		/// </summary>
		public Access GetAccess(string entityId)
		{
			Accesses.TryGetValue(entityId, out Access access);
			return access;
		}

		public UserPermissions()
		{
			Accesses = new Dictionary<string, Access>();
		}

		public UserPermissions(Dictionary<string, object> permsData) : this()
		{
			// A null map leaves Accesses empty.
			if (permsData == null) return;
			foreach (var eaPerm in permsData)
			{
				var perm = new Access();
				try
				{
					// A value that is not a string-keyed map, or that has type, title or role
					// missing or null, throws inside the try and is dropped, so the other entries
					// are still loaded.
					var data = eaPerm.Value as Dictionary<string, object>;
					perm.Type = data["type"].ToString();
					perm.Title = data["title"].ToString();
					perm.Role = data["role"].ToString();
				}
				catch
				{
					perm = null;
				}
				if (perm != null) Accesses[eaPerm.Key] = perm;
			}
		}

		public class Access
		{
			public string Role { get; set; }
			public string Type { get; set; }
			public string Title { get; set; }
		}
	}
}
