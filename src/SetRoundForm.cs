/*
 * Lets the user list, add, edit and delete round rows in the choujiang_round table whose name is
 * suffixed with CustomerID. The constructor reads the connection string from the JSON settings and
 * fills the grid. Selecting a row copies its fields into the editors, and the three buttons
 * validate those editors and pass an INSERT, UPDATE or DELETE to ExecuteRoundSql. That method runs
 * the statement, stores the new count of listed rows as NeedRound in settings.ini, reloads the
 * grid and reselects a row. Only rows whose choujiang_round_invalid equals 1 are listed and
 * counted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace ChouJiang
{
	public class SetRoundForm : Form
	{
		public SetRoundForm()
		{
			this.InitializeComponent();
			this.TopMost = true;
			// KeyPreview lets the form's KeyDown handler see Escape even while an input has focus.
			base.KeyPreview = true;
			this.Text += GlobalVariables.SharedVariable_softwareVER;
			CALBEVIK_JSON_SETTINGS settings = new CALBEVIK_JSON_SETTINGS().LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());
			this.DATASOURCE_STR = settings.SETTINGS_DATABASE;
			this.LoadRounds();
		}

		public void LoadRounds()
		{
			string[] headers = new string[] { "编号", "轮次名称", "计划代码", "人数", "男生人数", "女生人数", "列表数" };
			// Other code reads this SELECT's columns by index: 0 key, 1 name, 2 code, 3
			// planNumber, 4 tempNumber, 5 no2, 6 no1. Reordering the columns breaks SelectedKey
			// and dataGridView1_SelectionChanged.
			this.dt = new normemex_class().get_dataTable(this.DATASOURCE_STR, "SELECT choujiang_round_key, choujiang_round_planName, choujiang_round_planCode, choujiang_round_planNumber, choujiang_round_tempNumber, choujiang_round_no2, choujiang_round_no1 FROM choujiang_round" + this.CustomerID + " WHERE choujiang_round_invalid = @invalid ORDER BY choujiang_round_key", headers, new SqlParameter("@invalid", SqlDbType.Int) { Value = 1 });
			this.dataGridView1.DataSource = this.dt;
		}

		private int SelectedKey()
		{
			DataRowView row = this.CurrentDataRow();
			// Returns -1 when nothing is selected; the buttons treat any negative key as no
			// selection.
			return row == null ? -1 : Convert.ToInt32(row[0]);
		}

		private DataRowView CurrentDataRow()
		{
			// Falls back to the first selected row when the grid has no current row.
			DataGridViewRow row = this.dataGridView1.CurrentRow ?? (this.dataGridView1.SelectedRows.Count > 0 ? this.dataGridView1.SelectedRows[0] : null);
			return row == null ? null : row.DataBoundItem as DataRowView;
		}

		private void SelectKey(int key)
		{
			foreach (DataGridViewRow row in this.dataGridView1.Rows)
			{
				DataRowView item = row.DataBoundItem as DataRowView;
				// A negative key selects the last row, which ExecuteRoundSql requests after an
				// INSERT; otherwise it selects the row whose column 0 equals the key.
				if (item != null && (key < 0 ? row.Index == this.dataGridView1.Rows.Count - 1 : Convert.ToInt32(item[0]) == key))
				{
					this.dataGridView1.CurrentCell = row.Cells[0];
					row.Selected = true;
				}
			}
		}

		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			DataRowView dr = this.CurrentDataRow();
			if (dr == null)
			{
				return;
			}
			// Indexes follow the SELECT in LoadRounds, so tempNumber goes to the nan box, no2 to
			// the nv box and no1 to the lists box, matching the parameters in ExecuteRoundSql.
			this.textBox_planName.Text = dr[1].ToString();
			this.textBox_planCode.Text = dr[2].ToString();
			SetNumber(this.numericUpDown_planNumber, dr[3]);
			SetNumber(this.numericUpDown_nan, dr[4]);
			SetNumber(this.numericUpDown_nv, dr[5]);
			SetNumber(this.numericUpDown_lists, dr[6]);
		}

		private static void SetNumber(NumericUpDown box, object value)
		{
			decimal number;
			// DBNull, or text that is not a number, falls back to the box's Minimum. The value is
			// then clamped, because assigning outside Minimum..Maximum throws; a stored 8 in the
			// lists box (range 1 to 5) shows as 5.
			if (value == DBNull.Value || !decimal.TryParse(value.ToString(), out number))
			{
				number = box.Minimum;
			}
			box.Value = Math.Min(box.Maximum, Math.Max(box.Minimum, number));
		}

		private bool CheckInputs()
		{
			// Checks run in order and only the first failure is shown: an empty name, then a
			// people count of zero, then a list count outside 1 to 5.
			string error = this.textBox_planName.Text.Trim() == "" ? "轮次名称不能为空！" : (this.numericUpDown_planNumber.Value <= 0 ? "人数必须大于0！" : (this.numericUpDown_lists.Value < 1 || this.numericUpDown_lists.Value > 5 ? "列表数必须在1到5之间！" : ""));
			if (error != "")
			{
				MessageBox.Show(error, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			return error == "";
		}

		private bool ExecuteRoundSql(string sql, int key)
		{
			SqlParameter[] parameters = new SqlParameter[]
			{
				new SqlParameter("@planName", SqlDbType.NVarChar, 100) { Value = this.textBox_planName.Text.Trim() },
				new SqlParameter("@planCode", SqlDbType.NVarChar, 50) { Value = this.textBox_planCode.Text.Trim() },
				new SqlParameter("@planNumber", SqlDbType.Int) { Value = (int)this.numericUpDown_planNumber.Value },
				new SqlParameter("@tempNumber", SqlDbType.Int) { Value = (int)this.numericUpDown_nan.Value },
				new SqlParameter("@no2", SqlDbType.Int) { Value = (int)this.numericUpDown_nv.Value },
				new SqlParameter("@no1", SqlDbType.Int) { Value = (int)this.numericUpDown_lists.Value },
				new SqlParameter("@invalid", SqlDbType.Int) { Value = 1 },
				new SqlParameter("@key", SqlDbType.Int) { Value = key }
			};
			bool ok = true;
			bool changed = false;
			try
			{
				using (SqlConnection con = new SqlConnection(this.DATASOURCE_STR))
				{
					con.Open();
					using (SqlCommand cmd = new SqlCommand(sql, con))
					{
						foreach (SqlParameter parameter in parameters)
						{
							// Only parameters named in the SQL text are attached, so one set
							// serves all three statements; for a DELETE only @key is added.
							if (sql.Contains(parameter.ParameterName))
							{
								cmd.Parameters.Add(parameter);
							}
						}
						cmd.ExecuteNonQuery();
						// Set as soon as the statement has run, so the grid reloads even if the
						// count or the INI write afterwards fails.
						changed = true;
					}
					// Recounts the listed rows on the same connection after the change and saves
					// the total as NeedRound under CHOUJIANG in settings.ini.
					using (SqlCommand cmd = new SqlCommand("SELECT count(*) FROM choujiang_round" + this.CustomerID + " WHERE choujiang_round_invalid = @invalid", con))
					{
						cmd.Parameters.Add("@invalid", SqlDbType.Int).Value = 1;
						int n = Convert.ToInt32(cmd.ExecuteScalar());
						new normemex_class().write_ini_by_sectionKeyValueFilePath("CHOUJIANG", "NeedRound", n.ToString(), System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("操作失败：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ok = false;
			}
			if (changed)
			{
				this.LoadRounds();
			}
			// The statement kind is taken from its leading text, so callers must start the SQL
			// with INSERT, UPDATE or DELETE exactly.
			if (ok && !sql.StartsWith("DELETE"))
			{
				this.SelectKey(sql.StartsWith("INSERT") ? -1 : key);
			}
			return ok;
		}

		private void button_add_Click(object sender, EventArgs e)
		{
			if (this.CheckInputs())
			{
				// The key argument 0 is not used, because the INSERT text has no @key.
				this.ExecuteRoundSql("INSERT INTO choujiang_round" + this.CustomerID + " (choujiang_round_planName, choujiang_round_planCode, choujiang_round_planNumber, choujiang_round_tempNumber, choujiang_round_no1, choujiang_round_no2, choujiang_round_invalid) VALUES (@planName, @planCode, @planNumber, @tempNumber, @no1, @no2, @invalid)", 0);
			}
		}

		private void button_update_Click(object sender, EventArgs e)
		{
			int key = this.SelectedKey();
			if (key < 0)
			{
				MessageBox.Show("请先选择要修改的轮次！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			if (this.CheckInputs())
			{
				this.ExecuteRoundSql("UPDATE choujiang_round" + this.CustomerID + " SET choujiang_round_planName = @planName, choujiang_round_planCode = @planCode, choujiang_round_planNumber = @planNumber, choujiang_round_tempNumber = @tempNumber, choujiang_round_no1 = @no1, choujiang_round_no2 = @no2 WHERE choujiang_round_key = @key", key);
			}
		}

		private void button_delete_Click(object sender, EventArgs e)
		{
			int key = this.SelectedKey();
			if (key < 0)
			{
				MessageBox.Show("请先选择要删除的轮次！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			if (MessageBox.Show("即将删除选中的轮次，是否继续？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Runs only after the user answers Yes; the row is removed from the table rather
				// than marked.
				this.ExecuteRoundSql("DELETE FROM choujiang_round" + this.CustomerID + " WHERE choujiang_round_key = @key", key);
			}
		}

		private void SetRoundForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}

		private Control AddInput(Control input, string text, int x, int y, int width)
		{
			Label label = new Label();
			label.AutoSize = true;
			// The label sits 4 pixels lower than its input so their text lines up, and each input
			// starts 100 pixels to the right of its label.
			label.Location = new Point(x, y + 4);
			label.Text = text;
			input.Location = new Point(x + 100, y);
			input.Size = new Size(width, 26);
			base.Controls.Add(label);
			base.Controls.Add(input);
			return input;
		}

		private Button AddButton(string text, int x, EventHandler handler)
		{
			Button button = new Button();
			button.Location = new Point(x, 96);
			button.Size = new Size(100, 31);
			button.Text = text;
			button.UseVisualStyleBackColor = true;
			button.Click += handler;
			base.Controls.Add(button);
			return button;
		}

		private void InitializeComponent()
		{
			this.textBox_planName = new TextBox();
			this.textBox_planCode = new TextBox();
			this.numericUpDown_planNumber = new NumericUpDown();
			this.numericUpDown_nan = new NumericUpDown();
			this.numericUpDown_nv = new NumericUpDown();
			this.numericUpDown_lists = new NumericUpDown();
			this.dataGridView1 = new DataGridView();
			base.SuspendLayout();
			this.numericUpDown_planNumber.Maximum = 100000m;
			this.numericUpDown_nan.Maximum = 100000m;
			this.numericUpDown_nv.Maximum = 100000m;
			this.numericUpDown_lists.Minimum = 1m;
			this.numericUpDown_lists.Maximum = 5m;
			this.numericUpDown_lists.Value = 1m;
			this.AddInput(this.textBox_planName, "轮次名称：", 16, 16, 300).Name = "textBox_planName";
			this.AddInput(this.textBox_planCode, "计划代码：", 440, 16, 160).Name = "textBox_planCode";
			this.AddInput(this.numericUpDown_lists, "列表数：", 720, 16, 80).Name = "numericUpDown_lists";
			this.AddInput(this.numericUpDown_planNumber, "人数：", 16, 56, 120).Name = "numericUpDown_planNumber";
			this.AddInput(this.numericUpDown_nan, "男生人数：", 300, 56, 120).Name = "numericUpDown_nan";
			this.AddInput(this.numericUpDown_nv, "女生人数：", 580, 56, 120).Name = "numericUpDown_nv";
			this.AddButton("添加", 16, this.button_add_Click).Name = "button_add";
			this.AddButton("修改", 126, this.button_update_Click).Name = "button_update";
			this.AddButton("删除", 236, this.button_delete_Click).Name = "button_delete";
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new Point(0, 140);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.Size = new Size(900, 420);
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView1.SelectionChanged += this.dataGridView1_SelectionChanged;
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(900, 560);
			base.Controls.Add(this.dataGridView1);
			base.Font = new Font("宋体", 12f);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "SetRoundForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "轮次管理";
			base.KeyDown += this.SetRoundForm_KeyDown;
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private string DATASOURCE_STR = "";

		private string CustomerID = "100888";

		private DataTable dt = new DataTable();

		private DataGridView dataGridView1;

		private TextBox textBox_planName;

		private TextBox textBox_planCode;

		private NumericUpDown numericUpDown_planNumber;

		private NumericUpDown numericUpDown_nan;

		private NumericUpDown numericUpDown_nv;

		private NumericUpDown numericUpDown_lists;
	}
}
