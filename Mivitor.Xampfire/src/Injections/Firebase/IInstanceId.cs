/*
 * Platform service that gives the app instance id and messaging token asynchronously.
 */
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase
{
    public interface IInstanceId
    {
        Task<string> Id();
        Task<string> FcmToken();
    }
}
