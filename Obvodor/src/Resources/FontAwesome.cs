/*
 * Provides icon-font data in two forms: four properties that fetch font-family values from the
 * running application's resource dictionary, and a long set of named one-character strings. The
 * properties read App.Instance.Resources on every access, so the application object and its
 * resources must exist before any of them is read. The string fields need nothing and are set when
 * the type initializes. Nothing inside the class ties a field to a particular font property: a
 * caller pairs them, and the character a string shows depends on the font it is drawn with. Many
 * names are aliases that hold the same character.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Obvodor.Resources
{
    /// <summary>
    /// Static, so it has no instances and every member is reached through the type name. It keeps
    /// no state between calls. Its one outside dependency is the resource dictionary that the four
    /// font properties read; the string fields depend on nothing.
    /// </summary>
    public static class FontAwesome
    {
        /// <summary>
        /// Expression-bodied, so each read repeats the dictionary lookup and the cast rather than
        /// caching the result. If the key is missing, the dictionary indexer throws
        /// KeyNotFoundException. If the stored value has another type, the cast throws
        /// InvalidCastException. App.Instance must already be assigned, or the read fails with a
        /// NullReferenceException.
        /// </summary>
        public static OnPlatform<string> Font => (OnPlatform<string>)App.Instance.Resources["FontAwesomeRegular"];
        /// <summary>
        /// Same lookup as Font under its own key. The four keys are looked up independently, so the
        /// dictionary must hold every key a caller actually reads. Having the other three present
        /// does not let a read of this one succeed.
        /// </summary>
        public static OnPlatform<string> FontBrands => (OnPlatform<string>)App.Instance.Resources["FontAwesomeBrands"];
        /// <summary>
        /// OnPlatform&lt;string&gt; converts implicitly to string. It picks the value registered
        /// for the current Device.RuntimePlatform and falls back to its Default when none matches,
        /// so the result can be assigned directly to a string FontFamily.
        /// </summary>
        public static OnPlatform<string> FontLight => (OnPlatform<string>)App.Instance.Resources["FontAwesomeLight"];
        /// <summary>
        /// The cast is a direct cast, not an as-conversion. A resource stored under this key as a
        /// plain string therefore throws when read, instead of producing null. The stored value
        /// must be an OnPlatform&lt;string&gt; instance.
        /// </summary>
        public static OnPlatform<string> FontSolid => (OnPlatform<string>)App.Instance.Resources["FontAwesomeSolid"];

        public static string AddressBook = "\uf2b9";
        public static string AddressBookO = "\uf2ba";
        /// <summary>
        /// AddressCard holds the same value as Vcard further down, and AddressCardO the same as
        /// VcardO. Each pair is two separate fields, so editing one leaves its twin unchanged, and
        /// the two would then draw different characters.
        /// </summary>
        public static string AddressCard = "\uf2bb";
        public static string AddressCardO = "\uf2bc";
        /// <summary>
        /// These are static fields, not const, so none can be used as a switch case label or as an
        /// attribute argument. Code compiled against them reads the field at run time, so a changed
        /// value reaches callers without recompiling them.
        /// </summary>
        public static string Adjust = "\uf042";
        public static string Adn = "\uf170";
        /// <summary>
        /// Static initializers run in textual order, which matters only when one initializer reads
        /// another field. Every initializer here is a literal, so the order of declarations has no
        /// effect on any value.
        /// </summary>
        public static string AlignCenter = "\uf037";
        public static string AlignJustify = "\uf039";
        public static string AlignLeft = "\uf036";
        public static string AlignRight = "\uf038";
        public static string Amazon = "\uf270";
        public static string Ambulance = "\uf0f9";
        /// <summary>
        /// Same value as AslInterpreting. Text set from either field compares equal to the other
        /// with ==, so a check against one name also matches text that came from its alias.
        /// </summary>
        public static string AmericanSignLanguageInterpreting = "\uf2a3";
        public static string Anchor = "\uf13d";
        public static string Android = "\uf17b";
        public static string Angellist = "\uf209";
        public static string AngleDoubleDown = "\uf103";
        public static string AngleDoubleLeft = "\uf100";
        public static string AngleDoubleRight = "\uf101";
        public static string AngleDoubleUp = "\uf102";
        public static string AngleDown = "\uf107";
        public static string AngleLeft = "\uf104";
        public static string AngleRight = "\uf105";
        public static string AngleUp = "\uf106";
        public static string Apple = "\uf179";
        public static string Archive = "\uf187";
        public static string AreaChart = "\uf1fe";
        public static string ArrowCircleDown = "\uf0ab";
        public static string ArrowCircleLeft = "\uf0a8";
        public static string ArrowCircleODown = "\uf01a";
        public static string ArrowCircleOLeft = "\uf190";
        public static string ArrowCircleORight = "\uf18e";
        public static string ArrowCircleOUp = "\uf01b";
        public static string ArrowCircleRight = "\uf0a9";
        public static string ArrowCircleUp = "\uf0aa";
        public static string ArrowDown = "\uf063";
        public static string ArrowLeft = "\uf060";
        public static string ArrowRight = "\uf061";
        public static string ArrowUp = "\uf062";
        public static string Arrows = "\uf047";
        public static string ArrowsAlt = "\uf0b2";
        public static string ArrowsH = "\uf07e";
        public static string ArrowsV = "\uf07d";
        public static string AslInterpreting = "\uf2a3";
        public static string AssistiveListeningSystems = "\uf2a2";
        public static string Asterisk = "\uf069";
        public static string At = "\uf1fa";
        public static string AudioDescription = "\uf29e";
        public static string Automobile = "\uf1b9";
        public static string Backward = "\uf04a";
        public static string BalanceScale = "\uf24e";
        public static string Ban = "\uf05e";
        public static string Bandcamp = "\uf2d5";
        public static string Bank = "\uf19c";
        public static string BarChart = "\uf080";
        /// <summary>
        /// Equal to BarChart, unlike most base and O pairs here, so choosing between these two
        /// names changes nothing on screen.
        /// </summary>
        public static string BarChartO = "\uf080";
        public static string Barcode = "\uf02a";
        public static string Bars = "\uf0c9";
        public static string Bath = "\uf2cd";
        public static string Bathtub = "\uf2cd";
        public static string Battery = "\uf240";
        public static string Battery0 = "\uf244";
        public static string Battery1 = "\uf243";
        public static string Battery2 = "\uf242";
        public static string Battery3 = "\uf241";
        public static string Battery4 = "\uf240";
        public static string BatteryEmpty = "\uf244";
        public static string BatteryFull = "\uf240";
        public static string BatteryHalf = "\uf242";
        public static string BatteryQuarter = "\uf243";
        public static string BatteryThreeQuarters = "\uf241";
        /// <summary>
        /// Adding a field whose name already exists, such as a second Bed, fails to compile. Adding
        /// a new name with an existing value is allowed and simply creates another alias, as Hotel
        /// does for this value.
        /// </summary>
        public static string Bed = "\uf236";
        public static string Beer = "\uf0fc";
        public static string Behance = "\uf1b4";
        public static string BehanceSquare = "\uf1b5";
        public static string Bell = "\uf0f3";
        public static string BellO = "\uf0a2";
        public static string BellSlash = "\uf1f6";
        public static string BellSlashO = "\uf1f7";
        public static string Bible = "\uf647";
        public static string Bicycle = "\uf206";
        public static string Binoculars = "\uf1e5";
        public static string BirthdayCake = "\uf1fd";
        public static string Bitbucket = "\uf171";
        public static string BitbucketSquare = "\uf172";
        public static string Bitcoin = "\uf15a";
        public static string BlackTie = "\uf27e";
        public static string Blind = "\uf29d";
        public static string Bluetooth = "\uf293";
        public static string BluetoothB = "\uf294";
        public static string Bold = "\uf032";
        public static string Bolt = "\uf0e7";
        public static string Bomb = "\uf1e2";
        public static string Book = "\uf02d";
        public static string Bookmark = "\uf02e";
        public static string BookmarkO = "\uf097";
        public static string Braille = "\uf2a1";
        public static string Briefcase = "\uf0b1";
        public static string Btc = "\uf15a";
        public static string Bug = "\uf188";
        public static string Building = "\uf1ad";
        public static string BuildingO = "\uf0f7";
        public static string Bullhorn = "\uf0a1";
        public static string Bullseye = "\uf140";
        public static string Bus = "\uf207";
        public static string Buysellads = "\uf20d";
        public static string Cab = "\uf1ba";
        public static string Calculator = "\uf1ec";
        public static string Calendar = "\uf073";
        public static string CalendarCheckO = "\uf274";
        public static string CalendarMinusO = "\uf272";
        public static string CalendarO = "\uf133";
        public static string CalendarPlusO = "\uf271";
        public static string CalendarTimesO = "\uf273";
        public static string Camera = "\uf030";
        public static string CameraRetro = "\uf083";
        public static string Car = "\uf1b9";
        public static string CaretDown = "\uf0d7";
        public static string CaretLeft = "\uf0d9";
        public static string CaretRight = "\uf0da";
        public static string CaretSquareODown = "\uf150";
        public static string CaretSquareOLeft = "\uf191";
        public static string CaretSquareORight = "\uf152";
        public static string CaretSquareOUp = "\uf151";
        public static string CaretUp = "\uf0d8";
        public static string CartArrowDown = "\uf218";
        public static string CartPlus = "\uf217";
        public static string Cc = "\uf20a";
        public static string CcAmex = "\uf1f3";
        public static string CcDinersClub = "\uf24c";
        public static string CcDiscover = "\uf1f2";
        public static string CcJcb = "\uf24b";
        public static string CcMastercard = "\uf1f1";
        public static string CcPaypal = "\uf1f4";
        public static string CcStripe = "\uf1f5";
        public static string CcVisa = "\uf1f0";
        public static string Certificate = "\uf0a3";
        public static string Chain = "\uf0c1";
        public static string ChainBroken = "\uf127";
        public static string Chalice = "\uf4e3";
        public static string Check = "\uf00c";
        public static string CheckBadge = "\uf336";
        public static string CheckCircle = "\uf058";
        public static string CheckCircleO = "\uf05d";
        public static string CheckSquare = "\uf14a";
        public static string CheckSquareO = "\uf046";
        public static string ChessKing = "\uf43f";
        public static string ChessQueen = "\uf445";
        public static string ChevronCircleDown = "\uf13a";
        public static string ChevronCircleLeft = "\uf137";
        public static string ChevronCircleRight = "\uf138";
        public static string ChevronCircleUp = "\uf139";
        public static string ChevronDown = "\uf078";
        public static string ChevronLeft = "\uf053";
        public static string ChevronRight = "\uf054";
        public static string ChevronUp = "\uf077";
        public static string Child = "\uf1ae";
        public static string Chrome = "\uf268";
        public static string Circle = "\uf111";
        public static string CircleO = "\uf10c";
        public static string CircleONotch = "\uf1ce";
        public static string CircleThin = "\uf1db";
        public static string Clipboard = "\uf0ea";
        public static string ClockO = "\uf017";
        public static string Clone = "\uf24d";
        public static string Close = "\uf00d";
        public static string Cloud = "\uf0c2";
        public static string CloudDownload = "\uf0ed";
        public static string CloudUpload = "\uf0ee";
        public static string Cny = "\uf157";
        public static string Code = "\uf121";
        public static string CodeFork = "\uf126";
        public static string Codepen = "\uf1cb";
        public static string Codiepie = "\uf284";
        public static string Coffee = "\uf0f4";
        public static string Cog = "\uf013";
        public static string Cogs = "\uf085";
        public static string Columns = "\uf0db";
        public static string Comment = "\uf075";
        public static string CommentO = "\uf0e5";
        public static string Commenting = "\uf27a";
        public static string CommentingO = "\uf27b";
        public static string Comments = "\uf086";
        public static string CommentsO = "\uf0e6";
        public static string Compass = "\uf14e";
        public static string Compress = "\uf066";
        public static string Connectdevelop = "\uf20e";
        public static string Contao = "\uf26d";
        public static string Copy = "\uf0c5";
        public static string Copyright = "\uf1f9";
        public static string CreativeCommons = "\uf25e";
        public static string CreditCard = "\uf09d";
        public static string CreditCardAlt = "\uf283";
        public static string Crop = "\uf125";
        public static string Cross = "\uf654";
        public static string Crosshairs = "\uf05b";
        public static string Crown = "\uf521";
        public static string Css3 = "\uf13c";
        public static string Cube = "\uf1b2";
        public static string Cubes = "\uf1b3";
        public static string Cut = "\uf0c4";
        public static string Cutlery = "\uf0f5";
        public static string Dashboard = "\uf0e4";
        public static string Dashcube = "\uf210";
        public static string Database = "\uf1c0";
        public static string Deaf = "\uf2a4";
        public static string Deafness = "\uf2a4";
        public static string Dedent = "\uf03b";
        public static string Delicious = "\uf1a5";
        public static string Desktop = "\uf108";
        public static string Deviantart = "\uf1bd";
        public static string Diamond = "\uf219";
        public static string Digg = "\uf1a6";
        public static string Dollar = "\uf155";
        public static string DotCircleO = "\uf192";
        public static string Dove = "\uf4ba";
        public static string Download = "\uf019";
        public static string Dribbble = "\uf17d";
        public static string DriversLicense = "\uf2c2";
        public static string DriversLicenseO = "\uf2c3";
        public static string Dropbox = "\uf16b";
        public static string Drupal = "\uf1a9";
        public static string Dumbbell = "\uf44b";
        public static string Edge = "\uf282";
        public static string Edit = "\uf044";
        public static string Eercast = "\uf2da";
        public static string Eject = "\uf052";
        public static string EllipsisH = "\uf141";
        public static string EllipsisV = "\uf142";
        public static string Empire = "\uf1d1";
        public static string Envelope = "\uf0e0";
        public static string EnvelopeO = "\uf003";
        public static string EnvelopeOpen = "\uf2b6";
        public static string EnvelopeOpenO = "\uf2b7";
        public static string EnvelopeSquare = "\uf199";
        public static string Envira = "\uf299";
        public static string Eraser = "\uf12d";
        public static string Etsy = "\uf2d7";
        public static string Eur = "\uf153";
        public static string Euro = "\uf153";
        public static string Exchange = "\uf0ec";
        public static string Exclamation = "\uf12a";
        public static string ExclamationCircle = "\uf06a";
        public static string ExclamationTriangle = "\uf071";
        public static string Expand = "\uf065";
        public static string Expeditedssl = "\uf23e";
        public static string ExternalLink = "\uf08e";
        public static string ExternalLinkSquare = "\uf14c";
        public static string Eye = "\uf06e";
        public static string EyeSlash = "\uf070";
        public static string Eyedropper = "\uf1fb";
        public static string Fa = "\uf2b4";
        public static string Facebook = "\uf09a";
        public static string FacebookF = "\uf09a";
        public static string FacebookOfficial = "\uf230";
        public static string FacebookSquare = "\uf082";
        public static string FastBackward = "\uf049";
        public static string FastForward = "\uf050";
        public static string Fax = "\uf1ac";
        public static string Feed = "\uf09e";
        public static string Female = "\uf182";
        public static string FighterJet = "\uf0fb";
        public static string File = "\uf15b";
        public static string FileArchiveO = "\uf1c6";
        public static string FileAudioO = "\uf1c7";
        public static string FileCodeO = "\uf1c9";
        public static string FileExcelO = "\uf1c3";
        public static string FileImageO = "\uf1c5";
        public static string FileMovieO = "\uf1c8";
        public static string FileO = "\uf016";
        public static string FilePdfO = "\uf1c1";
        public static string FilePhotoO = "\uf1c5";
        public static string FilePictureO = "\uf1c5";
        public static string FilePowerpointO = "\uf1c4";
        public static string FileSoundO = "\uf1c7";
        public static string FileText = "\uf15c";
        public static string FileTextO = "\uf0f6";
        public static string FileVideoO = "\uf1c8";
        public static string FileWordO = "\uf1c2";
        public static string FileZipO = "\uf1c6";
        public static string FilesO = "\uf0c5";
        public static string Film = "\uf008";
        public static string Filter = "\uf0b0";
        public static string Fire = "\uf06d";
        public static string FireExtinguisher = "\uf134";
        public static string Firefox = "\uf269";
        public static string FirstOrder = "\uf2b0";
        public static string Fish = "\uf578";
        public static string FistRaised = "\uf6de";
        public static string Flag = "\uf024";
        public static string FlagCheckered = "\uf11e";
        public static string FlagO = "\uf11d";
        public static string Flash = "\uf0e7";
        public static string Flask = "\uf0c3";
        public static string Flickr = "\uf16e";
        public static string FloppyO = "\uf0c7";
        public static string Folder = "\uf07b";
        public static string FolderO = "\uf114";
        public static string FolderOpen = "\uf07c";
        public static string FolderOpenO = "\uf115";
        public static string Fonticons = "\uf280";
        public static string FortAwesome = "\uf286";
        public static string Forumbee = "\uf211";
        public static string Forward = "\uf04e";
        public static string Foursquare = "\uf180";
        public static string FreeCodeCamp = "\uf2c5";
        public static string FrownO = "\uf119";
        public static string FutbolO = "\uf1e3";
        public static string Gamepad = "\uf11b";
        public static string Gavel = "\uf0e3";
        public static string Gbp = "\uf154";
        public static string Ge = "\uf1d1";
        public static string Gear = "\uf013";
        public static string Gears = "\uf085";
        public static string Genderless = "\uf22d";
        public static string GetPocket = "\uf265";
        public static string Gg = "\uf260";
        public static string GgCircle = "\uf261";
        public static string Gift = "\uf06b";
        public static string Git = "\uf1d3";
        public static string GitSquare = "\uf1d2";
        public static string Github = "\uf09b";
        public static string GithubAlt = "\uf113";
        public static string GithubSquare = "\uf092";
        public static string Gitlab = "\uf296";
        public static string Gittip = "\uf184";
        public static string Glass = "\uf000";
        public static string Glide = "\uf2a5";
        public static string GlideG = "\uf2a6";
        public static string Globe = "\uf0ac";
        public static string Google = "\uf1a0";
        public static string GooglePlus = "\uf0d5";
        public static string GooglePlusCircle = "\uf2b3";
        public static string GooglePlusOfficial = "\uf2b3";
        public static string GooglePlusSquare = "\uf0d4";
        public static string GoogleWallet = "\uf1ee";
        public static string GraduationCap = "\uf19d";
        public static string Gratipay = "\uf184";
        public static string Grav = "\uf2d6";
        public static string Group = "\uf0c0";
        public static string HSquare = "\uf0fd";
        public static string HackerNews = "\uf1d4";
        public static string HandGrabO = "\uf255";
        public static string HandLizardO = "\uf258";
        public static string HandODown = "\uf0a7";
        public static string HandOLeft = "\uf0a5";
        public static string HandORight = "\uf0a4";
        public static string HandOUp = "\uf0a6";
        public static string HandPaperO = "\uf256";
        public static string HandPeaceO = "\uf25b";
        public static string HandPointerO = "\uf25a";
        public static string HandPointUp = "\uf0a6";
        public static string HandPointDown = "\uf0a7";
        public static string HandPointRight = "\uf0a4";
        public static string HandPointLeft = "\uf0a5";
        public static string HandRockO = "\uf255";
        public static string HandScissorsO = "\uf257";
        public static string HandSpockO = "\uf259";
        public static string HandStopO = "\uf256";
        public static string HandshakeO = "\uf2b5";
        public static string HardOfHearing = "\uf2a4";
        public static string Hashtag = "\uf292";
        public static string HddO = "\uf0a0";
        public static string Header = "\uf1dc";
        public static string Headphones = "\uf025";
        public static string Heart = "\uf004";
        public static string HeartO = "\uf08a";
        public static string Heartbeat = "\uf21e";
        public static string History = "\uf1da";
        public static string Home = "\uf015";
        public static string HospitalO = "\uf0f8";
        public static string Hotel = "\uf236";
        public static string Hourglass = "\uf254";
        public static string Hourglass1 = "\uf251";
        public static string Hourglass2 = "\uf252";
        public static string Hourglass3 = "\uf253";
        public static string HourglassEnd = "\uf253";
        public static string HourglassHalf = "\uf252";
        public static string HourglassO = "\uf250";
        public static string HourglassStart = "\uf251";
        public static string Houzz = "\uf27c";
        public static string Html5 = "\uf13b";
        public static string ICursor = "\uf246";
        public static string IdBadge = "\uf2c1";
        public static string IdCard = "\uf2c2";
        public static string IdCardO = "\uf2c3";
        public static string Ils = "\uf20b";
        public static string Image = "\uf03e";
        public static string Imdb = "\uf2d8";
        public static string Inbox = "\uf01c";
        public static string Indent = "\uf03c";
        public static string Industry = "\uf275";
        public static string Info = "\uf129";
        public static string InfoCircle = "\uf05a";
        public static string Inr = "\uf156";
        public static string Instagram = "\uf16d";
        public static string Institution = "\uf19c";
        public static string InternetExplorer = "\uf26b";
        public static string Intersex = "\uf224";
        public static string Ioxhost = "\uf208";
        public static string Italic = "\uf033";
        public static string Joomla = "\uf1aa";
        public static string Jpy = "\uf157";
        public static string Jsfiddle = "\uf1cc";
        public static string Key = "\uf084";
        public static string KeyboardO = "\uf11c";
        public static string Krw = "\uf159";
        public static string Language = "\uf1ab";
        public static string Laptop = "\uf109";
        public static string Lastfm = "\uf202";
        public static string LastfmSquare = "\uf203";
        public static string Leaf = "\uf06c";
        public static string Leanpub = "\uf212";
        public static string Legal = "\uf0e3";
        public static string LemonO = "\uf094";
        public static string LevelDown = "\uf149";
        public static string LevelUp = "\uf148";
        public static string LifeBouy = "\uf1cd";
        public static string LifeBuoy = "\uf1cd";
        public static string LifeRing = "\uf1cd";
        public static string LifeSaver = "\uf1cd";
        public static string LightbulbO = "\uf0eb";
        public static string LineChart = "\uf201";
        public static string Link = "\uf0c1";
        public static string Linkedin = "\uf0e1";
        public static string LinkedinSquare = "\uf08c";
        public static string Linode = "\uf2b8";
        public static string Linux = "\uf17c";
        public static string List = "\uf03a";
        public static string ListAlt = "\uf022";
        public static string ListOl = "\uf0cb";
        public static string ListUl = "\uf0ca";
        public static string LocationArrow = "\uf124";
        public static string Lock = "\uf023";
        public static string LongArrowDown = "\uf175";
        public static string LongArrowLeft = "\uf177";
        public static string LongArrowRight = "\uf178";
        public static string LongArrowUp = "\uf176";
        public static string LowVision = "\uf2a8";
        public static string Magic = "\uf0d0";
        public static string Magnet = "\uf076";
        public static string MailForward = "\uf064";
        public static string MailReply = "\uf112";
        public static string MailReplyAll = "\uf122";
        public static string Male = "\uf183";
        public static string Map = "\uf279";
        public static string MapMarker = "\uf041";
        public static string MapO = "\uf278";
        public static string MapPin = "\uf276";
        public static string MapSigns = "\uf277";
        public static string Mars = "\uf222";
        public static string MarsDouble = "\uf227";
        public static string MarsStroke = "\uf229";
        public static string MarsStrokeH = "\uf22b";
        public static string MarsStrokeV = "\uf22a";
        public static string Maxcdn = "\uf136";
        public static string Meanpath = "\uf20c";
        public static string Medium = "\uf23a";
        public static string Medkit = "\uf0fa";
        public static string Meetup = "\uf2e0";
        public static string MehO = "\uf11a";
        public static string Mercury = "\uf223";
        public static string Microchip = "\uf2db";
        public static string Microphone = "\uf130";
        public static string MicrophoneSlash = "\uf131";
        public static string Minus = "\uf068";
        public static string MinusCircle = "\uf056";
        public static string MinusSquare = "\uf146";
        public static string MinusSquareO = "\uf147";
        public static string Mixcloud = "\uf289";
        public static string Mobile = "\uf10b";
        public static string MobilePhone = "\uf10b";
        public static string Modx = "\uf285";
        public static string Money = "\uf0d6";
        public static string MoonO = "\uf186";
        public static string MortarBoard = "\uf19d";
        public static string Motorcycle = "\uf21c";
        public static string MousePointer = "\uf245";
        public static string Music = "\uf001";
        /// <summary>
        /// Position carries no meaning. MugHot sorts before Music by name yet is declared after it,
        /// with no effect on its value.
        /// </summary>
        public static string MugHot = "\uf7b6";
        public static string Navicon = "\uf0c9";
        public static string Neuter = "\uf22c";
        public static string NewspaperO = "\uf1ea";
        public static string ObjectGroup = "\uf247";
        public static string ObjectUngroup = "\uf248";
        public static string Odnoklassniki = "\uf263";
        public static string OdnoklassnikiSquare = "\uf264";
        public static string Opencart = "\uf23d";
        public static string Openid = "\uf19b";
        public static string Opera = "\uf26a";
        public static string OptinMonster = "\uf23c";
        public static string Outdent = "\uf03b";
        public static string Pagelines = "\uf18c";
        public static string PaintBrush = "\uf1fc";
        public static string PaperPlane = "\uf1d8";
        public static string PaperPlaneO = "\uf1d9";
        public static string Paperclip = "\uf0c6";
        public static string Paragraph = "\uf1dd";
        public static string Paste = "\uf0ea";
        public static string Pause = "\uf04c";
        public static string PauseCircle = "\uf28b";
        public static string PauseCircleO = "\uf28c";
        public static string Paw = "\uf1b0";
        public static string Paypal = "\uf1ed";
        public static string Pencil = "\uf040";
        public static string PencilSquare = "\uf14b";
        public static string PencilSquareO = "\uf044";
        public static string Percent = "\uf295";
        public static string Phone = "\uf095";
        public static string PhoneSquare = "\uf098";
        public static string Photo = "\uf03e";
        public static string PictureO = "\uf03e";
        public static string PieChart = "\uf200";
        public static string PiedPiper = "\uf2ae";
        public static string PiedPiperAlt = "\uf1a8";
        public static string PiedPiperPp = "\uf1a7";
        public static string Pinterest = "\uf0d2";
        public static string PinterestP = "\uf231";
        public static string PinterestSquare = "\uf0d3";
        public static string Plane = "\uf072";
        public static string Play = "\uf04b";
        public static string PlayCircle = "\uf144";
        public static string PlayCircleO = "\uf01d";
        public static string Plug = "\uf1e6";
        public static string Plus = "\uf067";
        public static string PlusCircle = "\uf055";
        public static string PlusSquare = "\uf0fe";
        public static string PlusSquareO = "\uf196";
        public static string Podcast = "\uf2ce";
        public static string PowerOff = "\uf011";
        public static string Pray = "\uf683";
        public static string PrayingHands = "\uf684";
        public static string Print = "\uf02f";
        public static string ProductHunt = "\uf288";
        public static string PuzzlePiece = "\uf12e";
        public static string Qq = "\uf1d6";
        public static string Qrcode = "\uf029";
        public static string Question = "\uf128";
        public static string QuestionCircle = "\uf059";
        public static string QuestionCircleO = "\uf29c";
        public static string Quora = "\uf2c4";
        public static string QuoteLeft = "\uf10d";
        public static string QuoteRight = "\uf10e";
        public static string Ra = "\uf1d0";
        public static string Random = "\uf074";
        public static string Ravelry = "\uf2d9";
        public static string Rebel = "\uf1d0";
        public static string Recycle = "\uf1b8";
        public static string Reddit = "\uf1a1";
        public static string RedditAlien = "\uf281";
        public static string RedditSquare = "\uf1a2";
        public static string Refresh = "\uf021";
        public static string Registered = "\uf25d";
        public static string Remove = "\uf00d";
        public static string Renren = "\uf18b";
        public static string Reorder = "\uf0c9";
        public static string Repeat = "\uf01e";
        public static string Reply = "\uf112";
        public static string ReplyAll = "\uf122";
        public static string Resistance = "\uf1d0";
        public static string Retweet = "\uf079";
        public static string Rmb = "\uf157";
        public static string Road = "\uf018";
        public static string Rocket = "\uf135";
        public static string RotateLeft = "\uf0e2";
        public static string RotateRight = "\uf01e";
        public static string Rouble = "\uf158";
        public static string Rss = "\uf09e";
        public static string RssSquare = "\uf143";
        public static string Rub = "\uf158";
        public static string Ruble = "\uf158";
        public static string Rupee = "\uf156";
        public static string S15 = "\uf2cd";
        public static string Safari = "\uf267";
        public static string Save = "\uf0c7";
        public static string Scissors = "\uf0c4";
        public static string Scribd = "\uf28a";
        public static string Search = "\uf002";
        public static string SearchMinus = "\uf010";
        public static string SearchPlus = "\uf00e";
        public static string Sellsy = "\uf213";
        public static string Send = "\uf1d8";
        public static string SendO = "\uf1d9";
        public static string Server = "\uf233";
        public static string Share = "\uf064";
        public static string ShareAlt = "\uf1e0";
        public static string ShareAltSquare = "\uf1e1";
        public static string ShareSquare = "\uf14d";
        public static string ShareSquareO = "\uf045";
        public static string Shekel = "\uf20b";
        public static string Sheqel = "\uf20b";
        public static string Shield = "\uf132";
        public static string Ship = "\uf21a";
        public static string Shirtsinbulk = "\uf214";
        public static string ShoppingBag = "\uf290";
        public static string ShoppingBasket = "\uf291";
        public static string ShoppingCart = "\uf07a";
        public static string Shower = "\uf2cc";
        public static string SignIn = "\uf090";
        public static string SignLanguage = "\uf2a7";
        public static string SignOut = "\uf08b";
        public static string Signal = "\uf012";
        public static string Signing = "\uf2a7";
        public static string Simplybuilt = "\uf215";
        public static string Sitemap = "\uf0e8";
        public static string Skyatlas = "\uf216";
        public static string Skype = "\uf17e";
        public static string Slack = "\uf198";
        public static string Sliders = "\uf1de";
        public static string Slideshare = "\uf1e7";
        public static string SmileO = "\uf118";
        public static string Snapchat = "\uf2ab";
        public static string SnapchatGhost = "\uf2ac";
        public static string SnapchatSquare = "\uf2ad";
        public static string SnowflakeO = "\uf2dc";
        public static string SoccerBallO = "\uf1e3";
        public static string Sort = "\uf0dc";
        public static string SortAlphaAsc = "\uf15d";
        public static string SortAlphaDesc = "\uf15e";
        public static string SortAmountAsc = "\uf160";
        public static string SortAmountDesc = "\uf161";
        public static string SortAsc = "\uf0de";
        public static string SortDesc = "\uf0dd";
        public static string SortDown = "\uf0dd";
        public static string SortNumericAsc = "\uf162";
        public static string SortNumericDesc = "\uf163";
        public static string SortUp = "\uf0de";
        public static string Soundcloud = "\uf1be";
        public static string SpaceShuttle = "\uf197";
        public static string Spinner = "\uf110";
        public static string Spoon = "\uf1b1";
        public static string Spotify = "\uf1bc";
        public static string Square = "\uf0c8";
        public static string SquareO = "\uf096";
        public static string StackExchange = "\uf18d";
        public static string StackOverflow = "\uf16c";
        public static string Star = "\uf005";
        public static string StarHalf = "\uf089";
        public static string StarHalfEmpty = "\uf123";
        public static string StarHalfFull = "\uf123";
        public static string StarHalfO = "\uf123";
        public static string StarO = "\uf006";
        public static string Steam = "\uf1b6";
        public static string SteamSquare = "\uf1b7";
        public static string StepBackward = "\uf048";
        public static string StepForward = "\uf051";
        public static string Stethoscope = "\uf0f1";
        public static string StickyNote = "\uf249";
        public static string StickyNoteO = "\uf24a";
        public static string Stop = "\uf04d";
        public static string StopCircle = "\uf28d";
        public static string StopCircleO = "\uf28e";
        public static string StreetView = "\uf21d";
        public static string Strikethrough = "\uf0cc";
        public static string Stumbleupon = "\uf1a4";
        public static string StumbleuponCircle = "\uf1a3";
        public static string Subscript = "\uf12c";
        public static string Subway = "\uf239";
        public static string Suitcase = "\uf0f2";
        public static string SunO = "\uf185";
        public static string Superpowers = "\uf2dd";
        public static string Superscript = "\uf12b";
        public static string Support = "\uf1cd";
        public static string Table = "\uf0ce";
        public static string Tablet = "\uf10a";
        public static string Tachometer = "\uf0e4";
        public static string Tag = "\uf02b";
        public static string Tags = "\uf02c";
        public static string Tasks = "\uf0ae";
        public static string Taxi = "\uf1ba";
        public static string Telegram = "\uf2c6";
        public static string Television = "\uf26c";
        public static string TencentWeibo = "\uf1d5";
        public static string Terminal = "\uf120";
        public static string TextHeight = "\uf034";
        public static string TextWidth = "\uf035";
        public static string Th = "\uf00a";
        public static string ThLarge = "\uf009";
        public static string ThList = "\uf00b";
        public static string Themeisle = "\uf2b2";
        public static string Thermometer = "\uf2c7";
        public static string Thermometer0 = "\uf2cb";
        public static string Thermometer1 = "\uf2ca";
        public static string Thermometer2 = "\uf2c9";
        public static string Thermometer3 = "\uf2c8";
        public static string Thermometer4 = "\uf2c7";
        public static string ThermometerEmpty = "\uf2cb";
        public static string ThermometerFull = "\uf2c7";
        public static string ThermometerHalf = "\uf2c9";
        public static string ThermometerQuarter = "\uf2ca";
        public static string ThermometerThreeQuarters = "\uf2c8";
        public static string ThumbTack = "\uf08d";
        public static string ThumbsDown = "\uf165";
        public static string ThumbsODown = "\uf088";
        public static string ThumbsOUp = "\uf087";
        public static string ThumbsUp = "\uf164";
        public static string Ticket = "\uf145";
        public static string Times = "\uf00d";
        public static string TimesCircle = "\uf057";
        public static string TimesCircleO = "\uf05c";
        public static string TimesRectangle = "\uf2d3";
        public static string TimesRectangleO = "\uf2d4";
        public static string Tint = "\uf043";
        public static string ToggleDown = "\uf150";
        public static string ToggleLeft = "\uf191";
        public static string ToggleOff = "\uf204";
        public static string ToggleOn = "\uf205";
        public static string ToggleRight = "\uf152";
        public static string ToggleUp = "\uf151";
        public static string Trademark = "\uf25c";
        public static string Train = "\uf238";
        public static string Transgender = "\uf224";
        public static string TransgenderAlt = "\uf225";
        public static string Trash = "\uf1f8";
        public static string TrashO = "\uf014";
        public static string Tree = "\uf1bb";
        public static string Trello = "\uf181";
        public static string Tripadvisor = "\uf262";
        public static string Trophy = "\uf091";
        public static string Truck = "\uf0d1";
        public static string Try = "\uf195";
        public static string Tty = "\uf1e4";
        public static string Tumblr = "\uf173";
        public static string TumblrSquare = "\uf174";
        public static string TurkishLira = "\uf195";
        public static string Tv = "\uf26c";
        public static string Twitch = "\uf1e8";
        public static string Twitter = "\uf099";
        public static string TwitterSquare = "\uf081";
        public static string Umbrella = "\uf0e9";
        public static string Underline = "\uf0cd";
        public static string Undo = "\uf0e2";
        public static string UniversalAccess = "\uf29a";
        public static string University = "\uf19c";
        public static string Unlink = "\uf127";
        public static string Unlock = "\uf09c";
        public static string UnlockAlt = "\uf13e";
        public static string Unsorted = "\uf0dc";
        public static string Upload = "\uf093";
        public static string Usb = "\uf287";
        public static string Usd = "\uf155";
        public static string User = "\uf007";
        public static string UserCircle = "\uf2bd";
        public static string UserCircleO = "\uf2be";
        public static string UserMd = "\uf0f0";
        public static string UserO = "\uf2c0";
        public static string UserPlus = "\uf234";
        public static string UserSecret = "\uf21b";
        public static string UserSlash = "\uf506";
        public static string UserTimes = "\uf235";
        public static string Users = "\uf0c0";
        public static string UsersClass = "\uf63d";
        public static string Vcard = "\uf2bb";
        public static string VcardO = "\uf2bc";
        public static string Venus = "\uf221";
        public static string VenusDouble = "\uf226";
        public static string VenusMars = "\uf228";
        public static string Viacoin = "\uf237";
        public static string Viadeo = "\uf2a9";
        public static string ViadeoSquare = "\uf2aa";
        public static string VideoCamera = "\uf03d";
        public static string Vimeo = "\uf27d";
        public static string VimeoSquare = "\uf194";
        public static string Vine = "\uf1ca";
        public static string Vk = "\uf189";
        public static string VolumeControlPhone = "\uf2a0";
        public static string VolumeDown = "\uf027";
        public static string VolumeOff = "\uf026";
        public static string VolumeUp = "\uf028";
        public static string Warning = "\uf071";
        public static string Wechat = "\uf1d7";
        public static string Weibo = "\uf18a";
        public static string Weixin = "\uf1d7";
        public static string Whatsapp = "\uf232";
        public static string Wheelchair = "\uf193";
        public static string WheelchairAlt = "\uf29b";
        public static string Wifi = "\uf1eb";
        public static string WikipediaW = "\uf266";
        public static string WindowClose = "\uf2d3";
        public static string WindowCloseO = "\uf2d4";
        public static string WindowMaximize = "\uf2d0";
        public static string WindowMinimize = "\uf2d1";
        public static string WindowRestore = "\uf2d2";
        public static string Windows = "\uf17a";
        public static string Won = "\uf159";
        public static string Wordpress = "\uf19a";
        public static string Wpbeginner = "\uf297";
        public static string Wpexplorer = "\uf2de";
        public static string Wpforms = "\uf298";
        public static string Wrench = "\uf0ad";
        public static string Xing = "\uf168";
        public static string XingSquare = "\uf169";
        public static string YCombinator = "\uf23b";
        public static string YCombinatorSquare = "\uf1d4";
        public static string Yahoo = "\uf19e";
        public static string Yc = "\uf23b";
        public static string YcSquare = "\uf1d4";
        public static string Yelp = "\uf1e9";
        public static string Yen = "\uf157";
        public static string Yoast = "\uf2b1";
        public static string Youtube = "\uf167";
        public static string YoutubePlay = "\uf16a";
        public static string YoutubeSquare = "\uf166";
        /// <summary>
        /// Church is declared after the Y entries rather than among the C names. No initializer
        /// reads another field, so this placement behaves exactly like an alphabetical one; a
        /// search by name should not rely on sorted position.
        /// </summary>
        public static string Church = "\uf51d";
    }
}
