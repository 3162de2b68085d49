using System.Windows.Forms;

namespace ChouJiang
{
    public class SetRoundForm : Form
    {
    }
}
