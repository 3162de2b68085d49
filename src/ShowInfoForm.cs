/*
 * A small dialog that shows messageBoxInfo in a read-only, scrolling text box with an OK button;
 * Escape or Enter closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ChouJiang
{
    // 显示一段提示信息的对话框
    public class ShowInfoForm : Form
    {
        /// <summary>
        /// Read only when the form loads, so callers set it before Show or ShowDialog; later
        /// changes are not displayed.
        /// </summary>
        public string messageBoxInfo = "";

        private TextBox textBox_info;
        private Button button_ok;

        public ShowInfoForm()
        {
            this.textBox_info = new TextBox();
            this.button_ok = new Button();
            this.textBox_info.Multiline = true;
            this.textBox_info.ReadOnly = true;
            this.textBox_info.ScrollBars = ScrollBars.Vertical;
            this.textBox_info.Location = new Point(12, 12);
            this.textBox_info.Size = new Size(460, 160);
            this.textBox_info.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.button_ok.Text = "确定";
            this.button_ok.Location = new Point(372, 182);
            this.button_ok.Size = new Size(100, 30);
            // The anchors keep the text box stretching and the button in the lower right when the
            // form is resized.
            this.button_ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Under ShowDialog the button closes the form and returns OK; AcceptButton lets Enter
            // do the same.
            this.button_ok.DialogResult = DialogResult.OK;
            base.AcceptButton = this.button_ok;
            base.ClientSize = new Size(484, 224);
            base.Controls.Add(this.textBox_info);
            base.Controls.Add(this.button_ok);
            base.Font = new Font("宋体", 12f);
            base.MinimizeBox = false;
            base.MaximizeBox = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            // KeyPreview lets the form's KeyDown handler see Escape while the text box has focus.
            base.KeyPreview = true;
            this.TopMost = true;
            this.Text = "温馨提示" + GlobalVariables.SharedVariable_softwareVER;
            base.Load += (s, e) => this.textBox_info.Text = this.messageBoxInfo;
            base.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    this.Close();
                }
            };
        }
    }
}
