// The data context of CEFWindow (the embedded-browser window, which shows nothing yet). Written for
// the build: its caller sets no member of it.
namespace APPManager
{
    public class MainViewModel
    {
    }
}
