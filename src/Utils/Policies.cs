/*
 * Builds the Admin and User authorization policies registered in Startup. Each one requires an
 * authenticated user who holds the role of the same name.
 */
using Microsoft.AspNetCore.Authorization;

namespace Api.Utils
{
    public class Policies
    {
        /// <summary>
        /// These constants serve as both policy names and required role names, so the role value in
        /// the token must equal "Admin" or "User".
        /// </summary>
        public const string Admin = "Admin";
        public const string User = "User";

        public static AuthorizationPolicy AdminPolicy()
        {
            return new AuthorizationPolicyBuilder()
            .RequireAuthenticatedUser()
            .RequireRole(Admin)
            .Build();
        }

        public static AuthorizationPolicy UserPolicy()
        {
            return new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .RequireRole(User)
                .Build();
        }
    }
}
