/*
 * Edits the CHOUJIANG section of settings.ini through a form generated from the SettingItems
 * table. Each row gives the INI key (also the control name and dictionary key), a label and a
 * kind; file rows also give a folder and file patterns. InitializeComponent creates one control
 * per row and fills settingControls; LoadSettings then reads each key and fills the choices, and
 * the save button validates every row and writes it back. Color and font rows get a button whose
 * Tag names the text box it edits.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ChouJiang
{
	public class SystemSettingsForm : Form
	{
		public SystemSettingsForm()
		{
			this.InitializeComponent();
			this.TopMost = true;
			base.KeyPreview = true;
			this.Text += GlobalVariables.SharedVariable_softwareVER;
			this.LoadSettings();
		}

		private List<string> GetPeopleColumns()
		{
			List<string> columns = new List<string>();
			try
			{
				CALBEVIK_JSON_SETTINGS settings = new CALBEVIK_JSON_SETTINGS().LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());
				using (SqlConnection con = new SqlConnection(settings.SETTINGS_DATABASE))
				using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 * FROM choujiang_people" + this.CustomerID, con))
				{
					con.Open();
					using (SqlDataReader dr = cmd.ExecuteReader())
					{
						for (int i = 0; i < dr.FieldCount; i++)
						{
							string name = dr.GetName(i);
							// A one-row query still exposes every column name, even on an empty
							// table. Only names starting with choujiang_people are offered, with
							// that prefix cut off, so choujiang_people_name becomes _name.
							if (name.StartsWith("choujiang_people", StringComparison.OrdinalIgnoreCase))
							{
								columns.Add(name.Substring("choujiang_people".Length));
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged, and the columns gathered so far, possibly none, are still
				// returned.
				this.tc.write_normemex_class_action_info("SystemSettingsForm.GetPeopleColumns:", ex.ToString());
			}
			return columns;
		}

		private void LoadSettings()
		{
			List<string> columns = null;
			foreach (string[] item in SettingItems)
			{
				Control control = this.settingControls[item[0]];
				string value = this.tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", item[0], 1000, this.iniPath);
				if (control is CheckBox)
				{
					((CheckBox)control).Checked = value == "1";
					continue;
				}
				ComboBox comboBox = control as ComboBox;
				if (comboBox != null)
				{
					// The people columns are fetched once and shared by all column rows. Only file
					// rows reach item[3] and item[4], since the conditional evaluates just one
					// branch.
					List<string> choices = item[2] == "column" ? (columns = columns ?? this.GetPeopleColumns()) : this.tc.get_filesList(Path.Combine(Application.StartupPath, item[3]), item[4].Split(';'));
					comboBox.Items.AddRange(choices.ToArray());
					// A saved value missing from the choices is added so it still shows in the
					// list.
					if (value != "" && !comboBox.Items.Contains(value))
					{
						comboBox.Items.Add(value);
					}
				}
				control.Text = value;
			}
		}

		private void button_save_Click(object sender, EventArgs e)
		{
			foreach (string[] item in SettingItems)
			{
				int number;
				// Every int row is checked before anything is written, so one bad number leaves
				// the INI file untouched.
				if (item[2] == "int" && !int.TryParse(this.settingControls[item[0]].Text.Trim(), out number))
				{
					MessageBox.Show("【" + item[1] + "】必须是整数！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
			}
			foreach (string[] item in SettingItems)
			{
				Control control = this.settingControls[item[0]];
				// Check boxes are stored as 1 or 0, matching the "1" test in LoadSettings.
				string value = control is CheckBox ? (((CheckBox)control).Checked ? "1" : "0") : control.Text.Trim();
				this.tc.write_ini_by_sectionKeyValueFilePath("CHOUJIANG", item[0], value, this.iniPath);
			}
			MessageBox.Show("保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void button_color_Click(object sender, EventArgs e)
		{
			Control target = this.settingControls[((Button)sender).Tag.ToString()];
			using (ColorDialog colorDialog = new ColorDialog())
			{
				string s = target.Text;
				try
				{
					// Parses the fixed layout written below: in RGB(255,000,128) the three parts
					// sit at offsets 4, 8 and 12. Any other text, or a part above 255, throws, and
					// the dialog keeps its default color.
					colorDialog.Color = Color.FromArgb(int.Parse(s.Substring(4, 3)), int.Parse(s.Substring(8, 3)), int.Parse(s.Substring(12, 3)));
				}
				catch
				{
				}
				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					target.Text = string.Format("RGB({0:000},{1:000},{2:000})", colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
				}
			}
		}

		private void button_font_Click(object sender, EventArgs e)
		{
			Control target = this.settingControls[((Button)sender).Tag.ToString()];
			using (FontDialog fontDialog = new FontDialog())
			{
				try
				{
					// Text written by ConvertToInvariantString converts back here; unparsable text
					// leaves the dialog's default font.
					fontDialog.Font = (Font)this.fc.ConvertFromString(target.Text);
				}
				catch
				{
				}
				if (fontDialog.ShowDialog() == DialogResult.OK)
				{
					target.Text = this.fc.ConvertToInvariantString(fontDialog.Font);
				}
			}
		}

		private void SystemSettingsForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}

		private void InitializeComponent()
		{
			this.button_save = new Button();
			base.SuspendLayout();
			for (int i = 0; i < SettingItems.Length; i++)
			{
				string[] item = SettingItems[i];
				int x = 16 + i / 12 * 520;
				int y = 16 + i % 12 * 36;
				Label label = new Label();
				label.AutoSize = true;
				label.Location = new Point(x, y + 4);
				label.Text = item[1] + "：";
				Control control = item[2] == "check" ? new CheckBox() : (item[2] == "file" || item[2] == "column" ? (Control)new ComboBox() : new TextBox());
				control.Name = item[0];
				control.Location = new Point(x + 150, y);
				control.Size = new Size(item[2] == "color" || item[2] == "font" ? 250 : 330, 26);
				if (item[2] == "color" || item[2] == "font")
				{
					Button button = new Button();
					button.Location = new Point(x + 406, y - 2);
					button.Size = new Size(74, 30);
					button.Tag = item[0];
					button.Text = "选择";
					button.UseVisualStyleBackColor = true;
					button.Click += (item[2] == "color") ? new EventHandler(this.button_color_Click) : new EventHandler(this.button_font_Click);
					base.Controls.Add(button);
				}
				this.settingControls[item[0]] = control;
				base.Controls.Add(label);
				base.Controls.Add(control);
			}
			this.button_save.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.button_save.Location = new Point(920, 450);
			this.button_save.Name = "button_save";
			this.button_save.Size = new Size(100, 31);
			this.button_save.Text = "保存";
			this.button_save.UseVisualStyleBackColor = true;
			this.button_save.Click += this.button_save_Click;
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1040, 496);
			base.Controls.Add(this.button_save);
			base.Font = new Font("宋体", 12f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "SystemSettingsForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "系统设置";
			base.KeyDown += this.SystemSettingsForm_KeyDown;
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private static readonly string[][] SettingItems = new string[][]
		{
			new string[] { "textBox_theme", "标题", "text" },
			new string[] { "textBox_bg_pic", "背景图片", "file", "images\\images", "*.png;*.jpg;*.jpeg;*.bmp;*.gif" },
			new string[] { "bg_pic", "显示背景图片", "check" },
			new string[] { "comboBox_playMusic", "开始音乐", "file", "wavs\\start", "*.wav" },
			new string[] { "comboBox_stopMusic", "结束音乐", "file", "wavs\\stop", "*.wav" },
			new string[] { "comboBox_bgMusic", "背景音乐", "file", "wavs\\bg", "*.wav" },
			new string[] { "bg_music", "播放背景音乐", "check" },
			new string[] { "bg_music_PlayLooping", "循环播放背景音乐", "check" },
			new string[] { "comboBox_themeColor", "主题颜色", "color" },
			new string[] { "comboBox_themeFont", "主题字体", "font" },
			new string[] { "comboBox_titleColor", "标题颜色", "color" },
			new string[] { "comboBox_titleFont", "标题字体", "font" },
			new string[] { "comboBox_textColor", "文本颜色", "color" },
			new string[] { "comboBox_textFont", "文本字体", "font" },
			new string[] { "comboBox01", "列表第一列字段", "column" },
			new string[] { "comboBox02", "列表第二列字段", "column" },
			new string[] { "comboBox03", "列表第三列字段", "column" },
			new string[] { "comboBox10", "序号列宽度", "int" },
			new string[] { "comboBox11", "第一列宽度", "int" },
			new string[] { "comboBox12", "第二列宽度", "int" },
			new string[] { "comboBox13", "第三列宽度", "int" },
			new string[] { "comboBox_seconds", "最短摇号秒数", "int" },
			new string[] { "comboBox_addedWidth", "列表附加宽度", "int" },
			new string[] { "comboBox_yaoHaoInterval", "摇号间隔(毫秒)", "int" }
		};

		private string iniPath = System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini";

		private string CustomerID = "100888";

		private normemex_class tc = new normemex_class();

		private FontConverter fc = new FontConverter();

		private Dictionary<string, Control> settingControls = new Dictionary<string, Control>();

		private Button button_save;
	}
}
