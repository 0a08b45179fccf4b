/*
 * Turns an incoming URL into navigation. Links whose host is not an app host are handed to the
 * phone dialer, mail composer or system browser. App-host links are split on "/" and routed by
 * their first and second path segments, and sometimes by how many segments there are, to a page
 * placed on a DeepLinkResult. Invite links also store the inviter id in UserPrefs. Any parsing
 * exception is logged and swallowed. A result that ends with no page and is still launchable is
 * opened in the browser as a last step.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obvodor.Models.Bible;
using Obvodor.Models.Groups;
using Obvodor.Models.Invites;
using Obvodor.Views;
using Obvodor.Views.Bible;
using Obvodor.Views.Catechism;
using Obvodor.Views.Confession;
using Obvodor.Views.Discover;
using Obvodor.Views.Groups;
using Obvodor.Views.Invites;
using Obvodor.Views.Prayers;
using Obvodor.Views.Rosary;
using Obvodor.Views.Stations;
using Mivitor.Xampfire.Firestore.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Framework
{
    /// <summary>
    /// Stateless helpers. ShouldSurviveLogin and Parse split the URL the same way, so comps[0] is
    /// the host and comps[1..] are the path segments.
    /// </summary>
    public static class DeepLink
    {
        public const string PathRoot = "https://obvodor.com";

        /// <summary>
        /// Checks whether a URL should be handled as a deep link.
        /// </summary>
        /// <param name="url">The URL to check.</param>
        public static bool IsValid(string url) => url is not null && Regex.IsMatch(url, "^(https?|tel|mailto)://+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Determines whether a URL represents an inviation targeted at a specific asset.
        /// </summary>
        /// <param name="url">The URL to evaluate.</param>
        public static bool ShouldSurviveLogin(string url)
        {
            // Any malformed or null URL throws somewhere in the try block, which is logged and
            // then treated as not surviving login.
            try
            {
                var pathComp = Regex.Split(url, "://")[1];
                // Splitting that example gives ["obvodor.com", "invite", "group", "abc", "u1"]. A
                // link with fewer segments throws on a missing index below and is caught.
                var comps = pathComp.Split('/');
                if (!comps[0].Contains("obvodor") && comps[0] != "app.example") return false;

                // Only app, group, journey and chat invites return true. "/invite/new" and every
                // non-invite path fall through to false.
                if ("/" + comps[1] == "/invite" && comps[2] is "app" or "group" or "journey" or "chat")
                    return true;
            }
            catch (Exception ex)
            {
                // The exception is written to the console only, and the method still returns
                // false.
                Console.WriteLine($"Failed to parse deep link request: {url}\n\nReasion: {ex}");
            }

            // Reached for foreign hosts, unmatched paths and caught exceptions alike.
            return false;
        }

        /// <summary>
        /// Parses a URL and obtains the destination page, when one is available.
        /// </summary>
        /// <param name="url">The URL to parse.</param>
        public static DeepLinkResult Parse(string url)
        {
            // The result always carries the original URL, even when no page is found.
            var result = new DeepLinkResult
            {
                Url = url
            };

            // URLs that are not http, https, tel or mailto, including null, return an empty result
            // at once, without the browser fallback at the end.
            if (!IsValid(url)) return result;

            try
            {
                // Same split as in ShouldSurviveLogin, so comps[0] is the host and comps[1] the
                // first path segment.
                var pathComp = Regex.Split(url, "://")[1];
                var comps = pathComp.Split('/');
                // The host check is a substring test, so any host containing "obvodor" (and the
                // app's link host, app.example) is routed in-app and every other host goes out to
                // the dialer, mail composer or browser.
                if (!comps[0].Contains("obvodor") && comps[0] != "app.example")
                {
                    if (url.Contains("tel://"))
                    {
                        try
                        {
                            PhoneDialer.Open(url.Replace("tel://", ""));
                        }
                        catch (ArgumentNullException anEx)
                        {
                            // Number was null or white space
                        }
                        catch (FeatureNotSupportedException ex)
                        {
                            // Phone Dialer is not supported on this device.
                        }
                        catch (Exception ex)
                        {
                            // Other error has occurred.
                        }

                        // Returning here skips the browser fallback at the end of the method, so a
                        // tel link never opens a browser.
                        return result;
                    }
                    else if (url.Contains("mailto://"))
                    {
                        Email.ComposeAsync(new EmailMessage
                        {
                            To = new List<string> { url.Replace("mailto://", "") }
                        });

                        return result;
                    }

                    // If new Uri throws, the outer catch logs it. The fallback's Uri.TryCreate
                    // then fails on the same URL, so nothing is opened.
                    Browser.OpenAsync(new Uri(url));
                    return result;
                }

                switch ("/" + comps[1])
                {
                    case "/invite":
                        switch (comps[2])
                        {
                            // Segments after "new" are not read.
                            case "new": // App invite to download as a friend
                                result.Page = new AppInvitePage();
                                break;
                            case "app":
                                // An app invite only records who sent it and sets no page; it is
                                // handled, so it stays in the app instead of going to the browser.
                                UserPrefs.InvitedById = comps[3];
                                result.IsLaunchable = false;
                                break;
                            case "chat": // Chat invite
                                // Chat, group and journey invites share the layout
                                // /invite/{kind}/{inviteId}/{inviterId}. comps[3] is the invite
                                // id, claimed against the named collection, and comps[4] is stored
                                // as the inviter.
                                UserPrefs.InvitedById = comps[4];
                                result.Page = new ClaimLinkPopup(comps[3], BaseModel.GetCollectionName<ChatInvite>());
                                break;
                            case "group": // Group invite
                                UserPrefs.InvitedById = comps[4];
                                result.Page = new ClaimLinkPopup(comps[3], BaseModel.GetCollectionName<GroupInvite>());
                                break;
                            case "journey": // Journey invite
                                UserPrefs.InvitedById = comps[4];
                                result.Page = new ClaimLinkPopup(comps[3], BaseModel.GetCollectionName<JourneyInvite>());
                                break;
                            default:
                                // An unknown invite kind leaves Page unset, so the fallback may
                                // open the URL in the browser.
                                break;
                        }

                        break;
                    case "/readings":
                        // A missing or unparseable date segment opens the readings for the current
                        // local date.
                        var date = DateTime.TryParse(comps.Length > 2 ? comps[2] : "", out var parsedDate) ? parsedDate : DateTime.Now;
                        result.Page = new WebBiblePage(date);
                        break;
                    case "/bible":
                        switch (comps.Length)
                        {
                            case 2:
                                result.Page = new Views.Bible.TableOfContentsPage();
                                break;
                            case 3:
                                // A non-numeric book segment, or an empty one from a trailing
                                // slash, makes int.Parse throw. The catch and the browser fallback
                                // then take over.
                                result.Page = new BookPage(int.Parse(comps[2]));
                                break;
                            case 4:
                                // Bible.ShouldLoadLocal picks the local chapter page with integer
                                // indices, or the web page, which receives the chapter and verses
                                // as raw strings.
                                result.Page = Bible.ShouldLoadLocal
                                    ? new BookChapterPage(int.Parse(comps[2]), int.Parse(comps[3]), null)
                                    : new WebBiblePage(int.Parse(comps[2]), comps[3]);
                                break;
                            case 5:
                                result.Page = Bible.ShouldLoadLocal
                                    ? new BookChapterPage(int.Parse(comps[2]), int.Parse(comps[3]),
                                        new VerseSelectionRange(int.Parse(comps[4])))
                                    : new WebBiblePage(int.Parse(comps[2]), comps[3], comps[4]);
                                break;
                            case 6:
                                // Six segments give a verse range, from comps[4] to comps[5].
                                result.Page = Bible.ShouldLoadLocal
                                    ? new BookChapterPage(int.Parse(comps[2]), int.Parse(comps[3]),
                                        new VerseSelectionRange(int.Parse(comps[4]), int.Parse(comps[5])))
                                    : new WebBiblePage(int.Parse(comps[2]), comps[3], comps[4], comps[5]);
                                break;
                            default:
                                break;
                        }

                        break;
                    case "/rosary":
                        switch (comps.Length)
                        {
                            case 2:
                                result.Page = new RosaryHomePage();
                                break;
                            case 3:
                                // comps[2] is passed to RosaryOption.FromId as the rosary id. A
                                // fourth segment is parsed as an integer and passed as well.
                                result.Page = new RosaryPage(RosaryHomePage.RosaryOption.FromId(comps[2]));
                                break;
                            case 4:
                                result.Page = new RosaryPage(RosaryHomePage.RosaryOption.FromId(comps[2], int.Parse(comps[3])));
                                break;
                            default:
                                break;
                        }

                        break;
                    case "/prayers":
                        switch (comps.Length)
                        {
                            case 2:
                                // Both prayer pages are built with false as their flag.
                                result.Page = new PrayersPage(false);
                                break;
                            case 3:
                                result.Page = new PrayerDetailsPage(comps[2], false);
                                break;
                            default:
                                break;
                        }

                        break;
                    case "/catechism":
                        switch (comps.Length)
                        {
                            case 2:
                                result.Page = new Views.Catechism.TableOfContentsPage();
                                break;
                            case 3:
                                var id = int.Parse(comps[2]);
                                // Only paragraph numbers from 1 to CatechismParagraphCount
                                // inclusive open a paragraph. Zero, negative or too-large numbers
                                // show the table of contents instead.
                                if (id > 0 && id <= Constants.Values.CatechismParagraphCount)
                                    result.Page = App.CurrentLanguage is "es" ? new EsWebContentPage(id) : new WebContentPage(id);
                                else
                                    result.Page = new Views.Catechism.TableOfContentsPage();

                                break;
                            default:
                                break;
                        }

                        break;
                    case "/adoration":
                        result.Page = new AdorecastPage();

                        break;
                    case "/chaplet":
                        // A "/chaplet" link with no third segment throws on comps[2] and is
                        // caught. Only "dmc" opens a page.
                        switch (comps[2])
                        {
                            case "dmc":
                                result.Page = new DivineMercyChapletPage();

                                break;
                            default:
                                break;
                        }

                        break;
                    case "/give":
                        result.Page = new GivePage();
                        break;
                    case "/pope":
                        result.Page = new PopeTweetsPage();
                        break;
                    case "/masstimes":
                        result.Page = new MassTimesFinderPage();
                        break;
                    case "/confession":
                        result.Page = new ConfessionLandingPage();
                        break;
                    case "/stations":
                        result.Page = new StationsLandingPage();
                        break;

                    case "/groups":
                    case "/journeys":
                        // Profile links accept three or four segments. Any fourth segment is
                        // ignored and only comps[2], the group or journey id, is used.
                        switch (comps.Length)
                        {
                            case 3:
                            case 4:
                                // The first path segment chooses the model type, so "journeys"
                                // opens a Journey profile and "groups" opens a Group profile.
                                result.Page = "/" + comps[1] == "/journeys"
                                    ? new GroupProfilePage<Journey>(comps[2])
                                    : new GroupProfilePage<Models.Groups.Group>(comps[2]);

                                break;
                            case 5:
                                if (comps[3] is "posts")
                                {
                                    // If the post with this id is already showing, the link is
                                    // marked not launchable. No page is returned and the browser
                                    // fallback is skipped.
                                    if (App.CurrentPage is PostViewer pv && pv.PostId is var id && id == comps[4])
                                        result.IsLaunchable = false;
                                    else
                                        result.Page = new PostViewer(comps[1], comps[2], comps[4]);
                                }
                                else if (comps[3] is "challenges")
                                {
                                    // Same duplicate check for challenges. A fifth segment under
                                    // any other subpath leaves the result empty and launchable.
                                    if (App.CurrentPage is ChallengeViewer cv && cv.ChallengeId == comps[4])
                                        result.IsLaunchable = false;
                                    else
                                        result.Page = new ChallengeViewer(comps[1], comps[2], comps[4]);
                                }

                                break;
                            default:
                                break;
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged only. The result keeps whatever fields were set before the failure and
                // continues to the fallback.
                Console.WriteLine($"Failed to parse deep link request: {url}\n\nReasion: {ex}");
            }

            // Results that are not successful but still launchable, such as unknown paths or
            // caught parse errors, open in the system browser when the URL is absolute. Links
            // marked not launchable, like app invites and already-open posts, skip this step.
            if (!result.Success && result.IsLaunchable && Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                Browser.OpenAsync(uri);
            }

            return result;
        }
    }
}
