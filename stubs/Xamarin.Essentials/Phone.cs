// Stand-in for the Xamarin.Essentials package (whose netstandard build throws on every device call): the
// calls that hand something to another app on the phone (browser, store, mail, SMS, dialler, share sheet,
// clipboard) or buzz it each print one line saying what the phone would do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"Browser opens {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Only OpenAsync(Uri) exists in this stub; Xamarin.Essentials' Launcher also has string
    /// overloads and CanOpenAsync.
    /// </summary>
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"Phone opens {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to) =>
            ComposeAsync(new EmailMessage(subject, body, to));

        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"Mail app composes to {string.Join(", ", message.To)}: {message.Subject} | {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = to?.ToList() ?? new List<string>();
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Console.WriteLine($"SMS app composes to {string.Join(", ", message.Recipients)}: {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            if (!string.IsNullOrWhiteSpace(recipient))
                Recipients.Add(recipient);
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; } = new List<string>();
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));

            Console.WriteLine($"Phone dials {number}");
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"Share sheet offers: {request.Text}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// This stub keeps only Text; the Xamarin.Essentials ShareTextRequest also has Title, Subject
    /// and Uri.
    /// </summary>
    public class ShareTextRequest
    {
        public string Text { get; set; }
    }

    public static class Clipboard
    {
        /// <summary>
        /// The text is printed but not kept, and there is no GetTextAsync or HasText as in
        /// Xamarin.Essentials' Clipboard.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine($"Clipboard holds: {text}");
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        /// <summary>
        /// duration in milliseconds.
        /// </summary>
        public static void Vibrate(double duration) => Console.WriteLine($"Phone vibrates {duration} ms");
    }

    /// <summary>
    /// Thrown when the phone cannot do what is asked.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
