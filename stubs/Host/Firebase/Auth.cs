// Stand-in for Google Firebase Authentication: e-mail/password and provider accounts kept in the state folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase;

namespace Obvodor.Host.Firebase
{
    public class Auth : IAuth
    {
        public class Account
        {
            public string Uid;
            public string Email;
            public string PasswordHash;
            public string DisplayName;
            public string PhotoUrl;
            public bool IsAnonymous;
            public List<string> Providers = new List<string>();
        }

        class State
        {
            public List<Account> Accounts = new List<Account>();
            public string CurrentUid;
        }

        /// <summary>
        /// The signed-in user as the SDK hands it out.
        /// </summary>
        class UserProfile : BaseUserProfile
        {
            readonly Auth auth;

            public UserProfile(Auth auth, Account account, string providerId)
            {
                this.auth = auth;
                Uid = account.Uid;
                ProviderId = providerId;
                DisplayName = account.DisplayName;
                PhotoUrl = account.PhotoUrl;
                Email = account.Email;
                isAnonymous = account.IsAnonymous;
                // Verification is inferred from the providers, so an e-mail-only account never
                // counts as verified in this stub; in Firebase the flag changes when the user
                // confirms the address.
                isEmailVerified = account.Providers.Any(p => p != IAuthProviderIds.Email);
            }

            /// <summary>
            /// Only an e-mail credential links in this stub; any other provider gives false,
            /// whereas Firebase also links Google, Facebook and Apple credentials.
            /// </summary>
            public override Task<bool> Link(IAuthProvider authProvider)
            {
                var account = auth.Find(Uid);
                if (!(authProvider is EmailAuthProvider email) || account == null)
                    return Task.FromResult(false);
                auth.CheckNewCredentials(email.Email, email.Password, account);
                account.Email = Email = email.Email;
                account.PasswordHash = Hash(account.Uid, email.Password);
                account.IsAnonymous = isAnonymous = false;
                if (!account.Providers.Contains(IAuthProviderIds.Email))
                    account.Providers.Add(IAuthProviderIds.Email);
                auth.Save();
                return Task.FromResult(true);
            }

            public override Task<string> GetIdToken()
            {
                // The token is base64 of the uid and a tick count, not a signed JWT as Firebase
                // gives, so no server can verify it.
                return Task.FromResult(Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Uid}:{DateTime.UtcNow.Ticks}")));
            }
        }

        const string WrongPassword = "The password is invalid or the user does not have a password.";
        const string NoUser = "There is no user record corresponding to this identifier. The user may have been deleted.";
        const string EmailInUse = "The email address is already in use by another account.";
        const string WeakPassword = "The given password is invalid. [ Password should be at least 6 characters ]";
        const string BadEmail = "The email address is badly formatted.";
        const string EmptyString = "Given String is empty or null";

        readonly string file;
        readonly State state;
        readonly List<Action<AuthStateChangedEventArgs>> listeners = new List<Action<AuthStateChangedEventArgs>>();

        public Auth(string stateDir)
        {
            file = Path.Combine(stateDir, "auth.json");
            state = StandIn.Load<State>(file);
            if (Find(state.CurrentUid) != null)
                CurrentUser = new UserProfile(this, Find(state.CurrentUid), Find(state.CurrentUid).Providers.FirstOrDefault());
        }

        /// <summary>
        /// Loads the seed's accounts (data/accounts.json, each as kept here) only into an empty store.
        /// </summary>
        public void LoadSeed(string dataDir)
        {
            var seed = Path.Combine(dataDir, "accounts.json");
            if (state.Accounts.Count > 0 || !File.Exists(seed))
                return;
            state.Accounts.AddRange(StandIn.Load<List<Account>>(seed));
            Save();
        }

        public BaseUserProfile CurrentUser { get; private set; }

        public string[] AuthProviderIds => Find(CurrentUser?.Uid)?.Providers.ToArray() ?? new string[0];

        public IReadOnlyList<Account> Accounts => state.Accounts;

        Account Find(string uid) => state.Accounts.FirstOrDefault(a => a.Uid == uid);

        Account FindByEmail(string email) => state.Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        static string Hash(string uid, string password)
        {
            // Here passwords are kept as a SHA-256 of the uid and the password, so a seeded
            // account must carry its hash in this form.
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(uid + ":" + password)));
        }

        void Save() => StandIn.Save(file, state);

        /// <summary>
        /// Tells every listener the state, on the app's thread, as the SDK does after each sign-in and sign-out.
        /// </summary>
        void Notify()
        {
            var args = new AuthStateChangedEventArgs { State = CurrentUser == null ? LoginState.LoggedOut : LoginState.LoggedIn };
            foreach (var listener in listeners.ToList())
            {
                StandIn.Dispatch(() => { if (listeners.Contains(listener)) listener(args); });
            }
        }

        BaseUserProfile SignInAs(Account account, string providerId)
        {
            state.CurrentUid = account.Uid;
            Save();
            CurrentUser = new UserProfile(this, account, providerId);
            Notify();
            return CurrentUser;
        }

        void CheckEmail(string email, Account self)
        {
            if (string.IsNullOrWhiteSpace(email))
                throw new ArgumentException(EmptyString);
            if (!System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                throw new Exception(BadEmail);
            var other = FindByEmail(email);
            if (other != null && other != self)
                throw new Exception(EmailInUse);
        }

        void CheckNewCredentials(string email, string password, Account self = null)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException(EmptyString);
            CheckEmail(email, self);
            if (password.Length < 6)
                throw new Exception(WeakPassword);
        }

        public Action AddAuthStateChangedListener(Action<AuthStateChangedEventArgs> onChanged)
        {
            listeners.Add(onChanged);
            var args = new AuthStateChangedEventArgs { State = CurrentUser == null ? LoginState.LoggedOut : LoginState.LoggedIn };
            StandIn.Dispatch(() => { if (listeners.Contains(onChanged)) onChanged(args); });
            return () => listeners.Remove(onChanged);
        }

        public Task<BaseUserProfile> SignIn(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                return Task.FromException<BaseUserProfile>(new ArgumentException(EmptyString));
            var account = FindByEmail(email);
            if (account == null)
                return Task.FromException<BaseUserProfile>(new Exception(NoUser));
            if (account.PasswordHash != Hash(account.Uid, password))
                return Task.FromException<BaseUserProfile>(new Exception(WrongPassword));
            // A wrong password and an unknown e-mail fail with separate errors, as Firebase's
            // older messages do.
            return Task.FromResult(SignInAs(account, IAuthProviderIds.Email));
        }

        public Task<BaseUserProfile> CreateUser(string email, string password)
        {
            try
            {
                CheckNewCredentials(email, password);
            }
            catch (Exception e)
            {
                return Task.FromException<BaseUserProfile>(e);
            }
            var account = new Account { Uid = StandIn.RandomId(28), Email = email.Trim() };
            account.PasswordHash = Hash(account.Uid, password);
            account.Providers.Add(IAuthProviderIds.Email);
            state.Accounts.Add(account);
            return Task.FromResult(SignInAs(account, IAuthProviderIds.Email));
        }

        /// <summary>
        /// The host plays the platform's Google, Facebook or Apple button: signs in the account with that e-mail,
        /// creating it or linking the provider to it.
        /// </summary>
        public BaseUserProfile SignInWithProvider(string providerId, string email, string displayName = null, string photoUrl = null)
        {
            var account = FindByEmail(email);
            if (account == null)
            {
                account = new Account { Uid = StandIn.RandomId(28), Email = email.Trim() };
                state.Accounts.Add(account);
            }
            account.DisplayName = account.DisplayName ?? displayName ?? email.Split('@')[0];
            account.PhotoUrl = account.PhotoUrl ?? photoUrl;
            if (!account.Providers.Contains(providerId))
                account.Providers.Add(providerId);
            return SignInAs(account, providerId);
        }

        public Task<BaseUserProfile> SignInAnonymously()
        {
            var account = new Account { Uid = StandIn.RandomId(28), IsAnonymous = true };
            state.Accounts.Add(account);
            return Task.FromResult(SignInAs(account, "anonymous"));
        }

        /// <summary>
        /// Here a custom token is the uid it was minted for.
        /// </summary>
        public Task<BaseUserProfile> SignInWithCustomToken(string token)
        {
            // No signature is checked: any string signs in, and an unknown uid gets a new empty
            // account, whereas Firebase rejects a token that its service account did not sign.
            var account = Find(token);
            if (account == null)
            {
                account = new Account { Uid = token };
                state.Accounts.Add(account);
            }
            return Task.FromResult(SignInAs(account, "custom"));
        }

        public Task UpdateProfile(string displayName, string thumbnail = null)
        {
            var account = Find(CurrentUser?.Uid);
            if (account == null)
                return Task.FromException(new InvalidOperationException("No user is signed in."));
            account.DisplayName = CurrentUser.DisplayName = displayName;
            if (thumbnail != null)
                account.PhotoUrl = CurrentUser.PhotoUrl = thumbnail;
            Save();
            return Task.CompletedTask;
        }

        public Task UpdateEmail(string newEmail)
        {
            var account = Find(CurrentUser?.Uid);
            if (account == null)
                return Task.FromException(new InvalidOperationException("No user is signed in."));
            try
            {
                CheckEmail(newEmail, account);
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
            account.Email = CurrentUser.Email = newEmail.Trim();
            Save();
            return Task.CompletedTask;
        }

        public Task SendPasswordResetEmail(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
                return Task.FromException(new ArgumentException(EmptyString));
            var account = FindByEmail(emailAddress);
            if (account == null)
                return Task.FromException(new Exception(NoUser));
            // No mail is sent; the reset link is only printed, with a random code.
            Console.WriteLine($"[Firebase Auth] Password reset mail sent to {account.Email}: https://obvodor.firebaseapp.com/__/auth/action?mode=resetPassword&oobCode={StandIn.RandomId(32)}");
            return Task.CompletedTask;
        }

        public bool SignOut()
        {
            var wasSignedIn = CurrentUser != null;
            CurrentUser = null;
            state.CurrentUid = null;
            Save();
            if (wasSignedIn)
                Notify();
            // Always gives true, even when no one was signed in.
            return true;
        }
    }
}
