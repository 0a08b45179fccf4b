/*
 * Finds spans of plain text that should become tappable links and pairs each span with the address
 * it opens. ParseTags runs a fixed series of passes over the input: markdown links, raw web
 * addresses, emails and phone numbers, global deep links, then app sections, Bible verses,
 * catechism paragraphs, rosary mysteries, prayers and caller-supplied links. Each pass builds a
 * word-bounded, case-insensitive pattern through MakeRegex and turns its matches into TagIndex
 * records through TagForMatch. Every record passes one exclusion filter before it is kept. Section
 * names come from i18n translations for the requested language, and relative paths are placed on
 * the app's web host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obvodor.Framework;
using Obvodor.Models.Bible;
using Obvodor.Views.Rosary;

namespace Obvodor.Models
{
    /// <summary>
    /// One link found in the text: the matched text, the address it opens and its span from Start
    /// up to but not including End.
    /// </summary>
    public class TagIndex
    {
        public string Tag { get; set; }
        public string DeepLinkUrl { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        /// <summary>
        /// Never negative: a record whose End lies before Start reports 0.
        /// </summary>
        public int Length => Math.Max(End - Start, 0);

        public const string LinkPattern = @"http(s)?:\/\/[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.{}]+";
        public const string EmailPattern = @"(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))";
        /// <summary>
        /// Inside UriPattern the trailing $ runs in Multiline mode, so "555 123 4567" is found at
        /// the end of a line but not in the middle of a sentence.
        /// </summary>
        public const string PhonePattern = @"(\+\d{1,2}\s)?\(?\d{3}\)?[\s.-]?\d{3}[\s.-]?\d{4}$";
        /// <summary>
        /// Joins the web, email and phone alternatives as the named groups url, email and tel,
        /// tried in that order; ParseTags reads the same groups to choose a scheme prefix.
        /// </summary>
        public const string UriPattern = @"(?<url>http(s)?:\/\/[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.{}]+)|(?<email>(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9])))|(?<tel>(\+\d{1,2}\s)?\(?\d{3}\)?[\s.-]?\d{3}[\s.-]?\d{4}$)";

        /// <summary>
        /// Matches a markdown link [text](target) whose target starts with / or with http, https,
        /// tel or mailto followed by ://, and holds no ) or space; group 1 is the text and group 2
        /// the target.
        /// </summary>
        private static readonly Regex HyperlinkRegex = new Regex(@"\[([^\]]+)\]\(((?:\/|(https?|tel|mailto):\/\/)[^) ]+)\)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        /// <summary>
        /// Replaces every such link with its text in one pass, so "See [Mass](/readings)" becomes
        /// "See Mass"; null stays null and text without links is returned unchanged.
        /// </summary>
        public static string StripMarkdown(string input)
        {
            if (input == null)
            {
                return null;
            }
            return HyperlinkRegex.Replace(input, "$1");
        }

        /// <summary>
        /// Returns tags in pass order, not by position, and tags from different passes may overlap
        /// or repeat. With editing set, the markdown, web, email and phone passes are skipped and
        /// the text is not collapsed. Blank input gives an empty list. Any exception ends parsing
        /// and is written to the console, and the tags gathered up to that point are still
        /// returned.
        /// </summary>
        public static List<TagIndex> ParseTags(string input, bool allowUrls = true, bool allowGlobalDeeplinks = false,
            Dictionary<string, string> customLinks = null, string lang = null,bool editing = false,List<string> exclusions = null)
        {
            if (lang == null)
            {
                lang = App.CurrentLanguage;
            }

            if (exclusions != null)
            {
                // Upper-cased once so the filter in addTag compares case-insensitively.
                exclusions = exclusions.Select(e => e.ToUpper()).ToList();
            }

            var tags = new List<TagIndex>();
            // Every pass adds through this filter. It drops a tag whose visible text is in
            // exclusions, whatever its address.
            void addTag(TagIndex tag)
            {
                if (exclusions != null && exclusions.Contains(tag.Tag.ToUpper())) { return; }
                tags.Add(tag);
            };

            if (string.IsNullOrWhiteSpace(input)) return tags;
            try
            {
                if (!editing)
                {
                    // Markdown
                    var mdconverts = HyperlinkRegex.Matches(input);
                    // Matches are run again after each collapse because removing the markup shifts
                    // every later index. Example: "See [Mass](/readings) now" becomes "See Mass
                    // now", with a tag at Start 4 and End 8. Later passes search this collapsed
                    // text, so all of their spans refer to it.
                    while (mdconverts.Count > 0)
                    {
                        var mdconvert = mdconverts[0];
                        var linkText = mdconvert.Groups[1].Value;
                        var linkUrl = mdconvert.Groups[2].Value;

                        // End is measured against the collapsed text, so the span covers only the
                        // visible link text. A path of the app ("/...") is made absolute on the app's
                        // web host, as the section tags below are.
                        addTag(new TagIndex { Tag = linkText, Start = mdconvert.Index, End = mdconvert.Index + linkText.Length, DeepLinkUrl = linkUrl.StartsWith("/") ? $"https://obvodor.example{linkUrl}" : linkUrl });

                        input = input
                            .Remove(mdconvert.Index, mdconvert.Length)
                            .Insert(mdconvert.Index, linkText);
                        mdconverts = HyperlinkRegex.Matches(input);
                    }

                    // URLs
                    if (allowUrls)
                    {
                        // MakeRegex wraps UriPattern in a tag group, so Groups["tag"] holds the
                        // whole match whichever alternative hit.
                        var urls = MakeRegex(UriPattern).Matches(input);
                        foreach (Match m in urls)
                        {
                            var t = m.Groups["tag"].Value.Trim();
                            if (m.Groups["url"].Value?.Length > 0)
                            {
                                if (!t.ToLower().StartsWith("http", StringComparison.CurrentCulture))
                                {
                                    t = $"http://{t}";
                                }

                                // Substitutes the signed-in user's id into any "{userId}"
                                // placeholder in the address (braces are part of the url group).
                                t = t.Replace("{userId}", App.State.AuthUser.Id);
                                // With isRelative false the address is kept as written and is not
                                // placed on the app host; the email and phone branches do the
                                // same.
                                addTag(TagForMatch(m, t, false));
                            }
                            else if (m.Groups["email"].Value?.Length > 0)
                            {
                                if (!t.ToLower().StartsWith("mailto", StringComparison.CurrentCulture))
                                {
                                    // A scheme prefix is added only when the text does not already
                                    // begin with it; phone numbers get the same treatment below.
                                    t = $"mailto://{t}";
                                }

                                addTag(TagForMatch(m, t, false));
                            }
                            else if (m.Groups["tel"].Value?.Length > 0)
                            {
                                if (!t.ToLower().StartsWith("tel", StringComparison.CurrentCulture))
                                {
                                    t = $"tel://{t}";
                                }

                                addTag(TagForMatch(m, t, false));
                            }
                        }
                    }
                }

                // DeepLinks
                if (allowGlobalDeeplinks)
                {
                    // Each global deep link's Tag is read as a regex pattern, and every match
                    // links to its Url with the signed-in user's id filled in. The Url is used as
                    // given, with no host prefix.
                    foreach (var deeplink in App.State.Globals.DeepLinks)
                    {
                            var url = deeplink.Url
                                .Replace("{userId}", App.State.AuthUser.Id);
                            
                            var matches = MakeRegex(deeplink.Tag).Matches(input);
                            foreach (Match match in matches)
                            {
                                addTag(TagForMatch(match, url, false));
                            }
                    }
                }

                // Bible
                var bibleMatches = MakeRegex(i18n.Translate("Bible", lang)).Matches(input);
                foreach (Match match in bibleMatches)
                {
                    addTag(TagForMatch(match, "/bible"));
                }

                // Bible verses
                // Books are named in the text's language (lang), not the app's.
                var verseMatches = MakeRegex(
                    @"(?<book>" + Bible.Bible.i18nBookAbbreviationsRegexPattern[lang] + @")[ ]{1,3}(?<chapter>\d+):?(?<verse_start>\d+)?-?(?<verse_end>\d+)?")
                    .Matches(input);
                foreach (Match v in verseMatches)
                {
                    // Builds /bible/{book}/{chapter} and adds verse_start and verse_end when they
                    // are present. The book key is the matched book text upper-cased and looked up
                    // in the abbreviation map for the language. Example: a book followed by
                    // 3:16-18 gives /bible/{code}/3/16/18, and a book followed by 3 gives
                    // /bible/{code}/3.
                    var verseTag = $"{"/bible"}/{Bible.Bible.i18nBookAbbreviations[lang][v.Groups["book"].Value.ToUpper()]}/{v.Groups["chapter"].Value}";
                    if (v.Groups["verse_start"].Value.Length > 0)
                    {
                        verseTag += $"/{v.Groups["verse_start"].Value}";
                    }

                    if (v.Groups["verse_end"].Value.Length > 0)
                    {
                        verseTag += $"/{v.Groups["verse_end"].Value}";
                    }

                    addTag(TagForMatch(v, verseTag));
                }

                // Catechism
                var catechismMatches = MakeRegex(@"(?:" + i18n.Translate("Catechism", lang) + "|ccc)" + @"(?:[ ]{1,3}\b(?<paragraph>[1-9]|[1-8][0-9]|9[0-9]|[1-8][0-9]{2}|9[0-8][0-9]|99[0-9]|1[0-9]{3}|2[0-7][0-9]{2}|28[0-5][0-9]|286[0-5])\b)?").Matches(input);
                // The pattern accepts the translated name or ccc in any case, optionally followed
                // by a paragraph number from 1 to 2865 set off by word breaks; a number outside
                // that range is left out of the tag. Example: "CCC 27" gives /catechism/27, while
                // "ccc 3000" tags only "ccc" and gives /catechism.
                foreach (Match match in catechismMatches)
                {
                    var path = "/catechism";
                    var p = match.Groups["paragraph"].Value;
                    if (p.Length > 0)
                    {
                        path = $"{path}/{p}";
                    }

                    addTag(TagForMatch(match, path));
                }

                // Rosary
                var rosaryMatches = MakeRegex(
                    $"{i18n.Translate("Rosary", lang)}" +
                    $"|(?<live>{i18n.Translate("LiveRosary", lang)})" +
                    $"|(?<glo>{i18n.Translate("GloriousMysteries", lang)}|{i18n.Translate("GloriousMystery1", lang)}|{i18n.Translate("GloriousMystery2", lang)}|{i18n.Translate("GloriousMystery3", lang)}|{i18n.Translate("GloriousMystery4", lang)}|{i18n.Translate("GloriousMystery5", lang)})" +
                    $"|(?<lum>{i18n.Translate("LuminousMysteries", lang)}|{i18n.Translate("LuminousMystery1", lang)}|{i18n.Translate("LuminousMystery2", lang)}|{i18n.Translate("LuminousMystery3", lang)}|{i18n.Translate("LuminousMystery4", lang)}|{i18n.Translate("LuminousMystery5", lang)})" +
                    $"|(?<sor>{i18n.Translate("SorrowfulMysteries", lang)}|{i18n.Translate("SorrowfulMystery1", lang)}|{i18n.Translate("SorrowfulMystery2", lang)}|{i18n.Translate("SorrowfulMystery3", lang)}|{i18n.Translate("SorrowfulMystery4", lang)}|{i18n.Translate("SorrowfulMystery5", lang)})" +
                    $"|(?<joy>{i18n.Translate("JoyfulMysteries", lang)}|{i18n.Translate("JoyfulMystery1", lang)}|{i18n.Translate("JoyfulMystery2", lang)}|{i18n.Translate("JoyfulMystery3", lang)}|{i18n.Translate("JoyfulMystery4", lang)}|{i18n.Translate("JoyfulMystery5", lang)})").Matches(input);
                // Only the named group that matched is non-empty, and that group picks the path:
                // the plain rosary name gives /rosary, the live name gives /rosary/live, and a
                // mystery gives /rosary/{set}/{bead index}.
                foreach (Match match in rosaryMatches)
                {
                    var path = "/rosary";
                    var l = match.Groups["live"].Value;
                    var glo = match.Groups["glo"].Value;
                    var lum = match.Groups["lum"].Value;
                    var sor = match.Groups["sor"].Value;
                    var joy = match.Groups["joy"].Value;
                    if (l.Length > 0)
                    {
                        path += $"/live";
                    }
                    else if (glo.Length > 0)
                    {
                        path += $"/{"glorious"}/{BeadIndexForMystery(glo, lang)}";
                    }
                    else if (lum.Length > 0)
                    {
                        path += $"/{"luminous"}/{BeadIndexForMystery(lum, lang)}";
                    }
                    else if (sor.Length > 0)
                    {
                        path += $"/{"sorrowful"}/{BeadIndexForMystery(sor, lang)}";
                    }
                    else if (joy.Length > 0)
                    {
                        path += $"/{"joyful"}/{BeadIndexForMystery(joy, lang)}";
                    }

                    addTag(TagForMatch(match, path));
                }

                // Readings 
                var massReadingsMatches = MakeRegex(i18n.Translate("MassReadings", lang)).Matches(input);
                foreach (Match match in massReadingsMatches)
                {
                    addTag(TagForMatch(match, "/readings"));
                }

                // Adoration
                var adorationMatches = MakeRegex(i18n.Translate("Adoration", lang)).Matches(input);
                foreach (Match match in adorationMatches)
                {
                    addTag(TagForMatch(match, "/adoration"));
                }

                // DMC
                var dmcMatches = MakeRegex(i18n.Translate("DivineMercyChaplet", lang)).Matches(input);
                foreach (Match match in dmcMatches)
                {
                    addTag(TagForMatch(match, "/chaplet/dmc"));
                }

                // Donate
                var donateMatches = MakeRegex(i18n.Translate("SupportObvodor", lang)).Matches(input);
                foreach (Match match in donateMatches)
                {
                    addTag(TagForMatch(match, "/give"));
                }

                // Pope
                var popeMatches = MakeRegex(i18n.Translate("PopeTweets", lang)).Matches(input);
                foreach (Match match in popeMatches)
                {
                    addTag(TagForMatch(match, "/pope"));
                }

                // Mass times
                var massTimesMatches = MakeRegex(i18n.Translate("MassTimes", lang)).Matches(input);
                foreach (Match match in massTimesMatches)
                {
                    addTag(TagForMatch(match, "/masstimes"));
                }

                // Confession
                var confessionMatches = MakeRegex(i18n.Translate("Confession", lang)).Matches(input);
                foreach (Match match in confessionMatches)
                {
                    addTag(TagForMatch(match, "/confession"));
                }

                // Stations
                var stationsMatches = MakeRegex($"{i18n.Translate("StationsOfTheCross", lang)}|{i18n.Translate("WayOfTheCross", lang)}").Matches(input);
                foreach (Match match in stationsMatches)
                {
                    addTag(TagForMatch(match, "/stations"));
                }

                // Invite a friend
                var inviteMatches = MakeRegex(i18n.Translate("InviteAFriend", lang)).Matches(input);
                foreach (Match match in inviteMatches)
                {
                    addTag(TagForMatch(match, "/invite/new"));
                }

                // Prayers
                // A language missing from the index has no prayers to tag, and the custom links
                // below still run.
                Dictionary<string, string> prayers = null;
                // With a null index the call is skipped and prayers stays null, so the loop below
                // runs over an empty sequence.
                App.State.Globals.i18nPrayersIndex?.TryGetValue(lang, out prayers);
                // A case-insensitive substring check keeps only the prayer names present in the
                // text before a regex is built for each one.
                foreach (var prayer in prayers?.Values.Where(p => input.ToLower().Contains(p.ToLower())) ?? Enumerable.Empty<string>())
                {
                    if (!string.IsNullOrWhiteSpace(prayer))
                    {
                        foreach (Match match in MakeRegex(prayer).Matches(input))
                        {
                            // The path segment is the first key whose value equals this prayer
                            // name.
                            addTag(TagForMatch(match, $"/prayers/{prayers.FirstOrDefault(k => k.Value == prayer).Key}"));
                        }
                    }
                }

                if (customLinks != null)
                {
                    // Each custom link's Value is the text pattern and its Key the path segment,
                    // so a match links to /Key on the app host. The same substring pre-check as
                    // for prayers applies.
                    foreach (var customLink in customLinks?.Where(p => input.ToLower().Contains(p.Value.ToLower())))
                    {
                        var t = customLink.Value;
                        if (!string.IsNullOrWhiteSpace(t))
                        {
                            foreach (Match match in MakeRegex(t).Matches(input))
                            {
                                addTag(TagForMatch(match, $"/{customLink.Key}"));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return tags;
        }

        /// <summary>
        /// Wraps the pattern in a named tag group. The group must start at a line start or after a
        /// non-word character, and end at a line end or before a non-word character, ignoring case.
        /// With the pattern abc, "x abc." matches but "abcd" and "xabc" do not. The pattern text is
        /// inserted unescaped, so it is read as a regex.
        /// </summary>
        static Regex MakeRegex(string pattern)
        {
            return new Regex(@"(?<=\W|^)(?<tag>" + pattern + @")(?=\W|$)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        /// <summary>
        /// Compares span and text only, not DeepLinkUrl. A null other gives false, because
        /// comparing an int with a null int? is false.
        /// </summary>
        public bool IsEqual(TagIndex other)
        {
            return Start == other?.Start && End == other?.End && Tag == other?.Tag;
        }

        /// <summary>
        /// Looks for the translated ordinal words First to Fifth, in that order, inside the matched
        /// text and returns the matching mystery index. Text with none of them returns the starting
        /// prayer index. The Contains check is case-sensitive, unlike the pattern match.
        /// </summary>
        static int BeadIndexForMystery(string mystery, string lang)
        {
            if (mystery.Contains(i18n.Translate("First",lang))) return RosaryPage.Mystery1Index;
            if (mystery.Contains(i18n.Translate("Second",lang))) return RosaryPage.Mystery2Index;
            if (mystery.Contains(i18n.Translate("Third",lang))) return RosaryPage.Mystery3Index;
            if (mystery.Contains(i18n.Translate("Fourth",lang))) return RosaryPage.Mystery4Index;
            if (mystery.Contains(i18n.Translate("Fifth",lang))) return RosaryPage.Mystery5Index;

            return RosaryPage.StartingPrayerIndex;
        }

        /// <summary>
        /// The span comes from the tag group that MakeRegex adds, so the match must come from a
        /// MakeRegex pattern. Relative paths such as /bible are placed after the app's web host,
        /// and absolute addresses are kept as they are.
        /// </summary>
        static TagIndex TagForMatch(Match match, string path, bool isRelative = true)
        {
            var tagGroup = match.Groups["tag"];
            var tag = tagGroup.Value;

            if (isRelative)
            {
                path = $"https://obvodor.example{path}";
            }

            return new TagIndex
            {
                Tag = tag,
                Start = tagGroup.Index,
                End = tagGroup.Index + tagGroup.Length,
                DeepLinkUrl = path
            };
        }
    }
}
