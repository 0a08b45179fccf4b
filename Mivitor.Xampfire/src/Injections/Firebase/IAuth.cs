/*
 * Platform authentication service with its listener and sign-in calls, plus constants for provider
 * ids.
 */
using System;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase
{
    public interface IAuth
    {
        BaseUserProfile CurrentUser { get; }
        string[] AuthProviderIds { get; }
        /// <summary>
        /// Takes a callback for auth state changes and returns an Action.
        /// </summary>
        Action AddAuthStateChangedListener(Action<AuthStateChangedEventArgs> onChanged);

        /// <summary>
        /// Each sign-in and account-creation call resolves to the signed-in BaseUserProfile.
        /// </summary>
        Task<BaseUserProfile> SignInAnonymously();
        Task<BaseUserProfile> SignIn(string email, string password);
        Task<BaseUserProfile> SignInWithCustomToken(string token);
        Task<BaseUserProfile> CreateUser(string email, string password);
        Task UpdateProfile(string displayName, string thumbnail = null);
        Task UpdateEmail(string newEmail);
        Task SendPasswordResetEmail(string emailAddress);
        /// <summary>
        /// Synchronous; returns a bool result.
        /// </summary>
        bool SignOut();
    }

    // ids https://firebase.google.com/docs/reference/js/firebase.User#providerId
    // email has some other name 
    public static class IAuthProviderIds
    {
        /// <summary>
        /// Provider id strings to compare with the entries of AuthProviderIds.
        /// </summary>
        public const string Apple = "apple.com";
        public const string Google = "google.com";
        public const string Facebook = "facebook.com";
        public const string Email = "password";        
    }

}
