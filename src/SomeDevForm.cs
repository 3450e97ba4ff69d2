using System.Windows.Forms;
using SomeUsbDev.Properties;

namespace SomeUsbDev
{
    public partial class SomeDevForm : Form
    {
    }
}
