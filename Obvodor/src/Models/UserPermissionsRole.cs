/*
 * Holds a single role name constant, Admin, as its own string.
 */
namespace Obvodor.Models
{
    public static class UserPermissionsRole
    {
        public const string Admin = "Admin";
    }
}
