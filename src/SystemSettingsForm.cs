using System.Windows.Forms;

namespace ChouJiang
{
    public class SystemSettingsForm : Form
    {
    }
}
