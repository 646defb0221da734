/*
 * Holds a user's name, full name, password and role as plain strings.
 */
namespace Api.Models.Jwt
{
    public class User
    {
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
        public string UserRole { get; set; }
    }
}
