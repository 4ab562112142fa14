/*
 * Implements IRequestFormDtoToModelHelper with only a parameterless constructor and no members.
 */
using ZalreTia.Forms.Interfaces;

namespace ZalreTia.Forms.Controls.RequestFormControls.Helpers
{
    public class RequestFormDtoToModelHelper : IRequestFormDtoToModelHelper
    {
        public RequestFormDtoToModelHelper()
        {
        }
    }
}
