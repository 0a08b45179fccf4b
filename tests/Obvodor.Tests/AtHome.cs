using System;
using System.IO;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Host;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests
{
    /// <summary>
    /// A phone whose user (Anna Novak, anna@example.org, of St. Brendan Parish in Springfield) has signed up, at the
    /// second try, and reached the home tabs. The sign-up runs once; each test starts from its own copy of that phone's
    /// state.
    /// </summary>
    public sealed class AtHome : IDisposable
    {
        static readonly Lazy<string> template = new Lazy<string>(SignUp);

        /// <summary>
        /// The backend's store (the Firestore stand-in) of the phone that runs now.
        /// </summary>
        public static Firestore Store => (Firestore)DependencyService.Get<IFirestore>();

        public string State { get; } = Path.Combine(Path.GetTempPath(), "obvodor-home-" + Guid.NewGuid().ToString("N"));
        public Phone Phone { get; }

        public AtHome()
        {
            Copy(template.Value, State);
            Phone = Phone.Start(stateDir: State);
            Assert.Contains("tabs: *Home*", Phone.Screen());
        }

        public void Dispose()
        {
            Phone.Stop();
            Directory.Delete(State, true);
        }

        static string SignUp()
        {
            var state = Path.Combine(Path.GetTempPath(), "obvodor-signed-up-" + Guid.NewGuid().ToString("N"));
            var phone = Phone.Start(stateDir: state);
            phone.Run("tap Get Started");
            phone.Run("tap Create Account");
            phone.Run("type First Name = Ana");
            phone.Run("type Last Name = Nowak");
            phone.Run("type Email = anna.example.org");
            Assert.Contains("The email address is badly formatted.", phone.Run("type Password = secret123"));
            phone.Run("answer OK");
            phone.Run("type First Name = Anna");
            phone.Run("type Last Name = Novak");
            phone.Run("type Email = anna@example.org");
            phone.Run("type Password = secret123");
            if (phone.Run("type Enter your city = Spring").Contains("-- alert:"))
                phone.Run("answer OK");
            phone.Run("tap Springfield, IL, USA");
            phone.Run("tap St. Brendan Parish");
            phone.Run("tap AMEN");
            phone.Stop();
            return state;
        }

        static void Copy(string from, string to)
        {
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }
    }
}
