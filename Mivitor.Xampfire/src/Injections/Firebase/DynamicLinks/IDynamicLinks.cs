/*
 * Platform service that builds a dynamic link from DynamicLinkParameters.
 */
using System.Threading.Tasks;


namespace Mivitor.Xampfire.Injections.Firebase.DynamicLinks
{
    public interface IDynamicLinks
    {        
        /// <summary>
        /// Returns the link string; shortenUrl defaults off and skipPreviewPage defaults on.
        /// </summary>
        Task<string> Create(DynamicLinkParameters parameters, bool shortenUrl = false, bool skipPreviewPage = true);
    }  
}
