using System.Windows.Forms;

namespace ChouJiang
{
    public class showResultForm : Form
    {
    }
}
