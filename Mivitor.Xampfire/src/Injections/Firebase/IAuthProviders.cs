using System;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase
{
	/// <summary>
	/// A way of signing in (email, Google, Facebook, Apple) that a profile can be linked to.
	/// </summary>
	public interface IAuthProvider
	{
	}

	/// <summary>
	/// Object representing a shared state between providers.
	/// </summary>
	public abstract class BaseUserProfile : EventArgs
	{
		/// <summary>
		/// The profile also serves as the payload of sign-in events, since it derives from
		/// EventArgs.
		/// </summary>
		public string Uid;
		public string ProviderId;
		public string DisplayName;
		public string PhotoUrl;
		public string Email;
		public string PhoneNumber;
		public bool isAnonymous;
		public bool isEmailVerified;

		/// <summary>
		/// Attempts to link to an auth provider to the currently logged in user.
		/// </summary>
		/// <param name="authProvider"></param>
		/// <returns></returns>
		public abstract Task<bool> Link(IAuthProvider authProvider);

		/// <summary>
		/// Returns the ID token asynchronously, so callers must await it rather than cache a value
		/// read at sign-in time.
		/// </summary>
		public abstract Task<string> GetIdToken();
	}

	/// <summary>
	/// Holds plain credentials for email sign-in; both properties start null until set.
	/// </summary>
	public class EmailAuthProvider : IAuthProvider
	{
		public string Email { get; set; }
		public string Password { get; set; }
		public EmailAuthProvider() { }
	}

	public class AuthStateChangedEventArgs : EventArgs
	{
		public LoginState State;
	}
}
