using System.Windows.Forms;

namespace ChouJiang
{
    public class daoChuPeopleInfoForm : Form
    {
    }
}
