/*
 * Contract for opening and closing a MobileSens device asynchronously, each call returning a
 * SerialIfError-based result.
 */
using System.Threading.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public interface IMobileSensOpenCloseHandler
    {
        Task<Result<SerialIfError>> OpenAsync(MobileSens device);
        Task<Result<SerialIfError>> CloseAsync(MobileSens device);
    }
}
