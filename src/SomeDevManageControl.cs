using System.Windows.Forms;

namespace SomeUsbDev
{
    public partial class SomeDevManageControl : UserControl
    {
    }
}
