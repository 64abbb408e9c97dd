/*
 * Checks for a running instance through a named event built from the product name plus a fixed
 * suffix: if the event exists it is signalled and the check returns false; if it cannot be opened,
 * the check returns true.
 */
using System.Threading;
using PortfolioCommon;

namespace tsServerShutdownGuard
{
    class tsServerShutdownGuard
    {
        private const string FLASH_WINDOW_EVENT = "flash-E62E9977-50DD-4d88-A486-37B69FFDBE9F";

        public static bool CheckTsServerIsDown()
        {
            try
            {
                using (EventWaitHandle flashEvent = EventWaitHandle.OpenExisting(ProductPathInfo.ProductName + FLASH_WINDOW_EVENT))
                {
                    flashEvent.Set();
                }
                return false;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return true;
            }
        }
    }
}
