using System.Collections.Generic;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// Groups are equal when their ids are.
    /// </summary>
    public class GroupComparer : IEqualityComparer<Group>
    {
        public bool Equals(Group x, Group y) => x?.Id == y?.Id;

        public int GetHashCode(Group obj) => obj.Id?.GetHashCode() ?? 0;
    }
}
