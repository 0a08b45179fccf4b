/*
 * Gathers the settings for building a dynamic link. The link and domain prefix come through the
 * constructor, while the Android, iOS and social preview groups stay null unless assigned.
 */
namespace Mivitor.Xampfire.Injections.Firebase.DynamicLinks
{
	public class DynamicLinkParameters
	{
		public string Link { get; set; }
		public string DomainUriPrefix { get; set; }
		public AndroidParameters AndroidParameters { get; set; }
		public IOSParameters IOSParameters { get; set; }
		public SocialMetaTagParameters SocialMetaTagParameters { get; set; }

		public DynamicLinkParameters(string link, string domain)
		{
			Link = link;
			DomainUriPrefix = domain;
		}
	}

	public class IOSParameters
	{
		public string BundleID { get; set; }
		public string FallbackUrl { get; set; }
		public string AppStoreID { get; set; }
		public string CustomScheme { get; set; }
		public string IPadBundleID { get; set; }
		public string IPadFallbackUrl { get; set; }
		public string MinimumVersion { get; set; }

		/// <summary>
		/// The iPad bundle id and fallback URL start as copies of the iPhone ones and can be
		/// overridden afterwards.
		/// </summary>
		public IOSParameters(string bundleId, string fallbackUrl = null)
		{
			BundleID = bundleId;
			IPadBundleID = bundleId;
			FallbackUrl = fallbackUrl;
			IPadFallbackUrl = fallbackUrl;
		}
	}

	public class AndroidParameters
	{
		public string PackageName { get; set; }
		public string FallbackUrl { get; set; }
		/// <summary>
		/// An int here, unlike the iOS string version; it stays 0 unless set.
		/// </summary>
		public int MinimumVersion { get; set; }

		public AndroidParameters(string packageName, string fallbackUrl = null)
		{
			PackageName = packageName;
			FallbackUrl = fallbackUrl;
		}
	}

	public class SocialMetaTagParameters
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string ImageUrl { get; set; }
	}
}
