/*
 * Shows the listed people rows (choujiang_people_invalid equal to 1, in key order) in a read-only
 * grid. It exports the same DataTable to an Excel 97-2003 .xls file with NPOI's HSSF workbook. The
 * table is loaded once in the constructor, so the export writes what the grid showed when the form
 * opened.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ChouJiang
{
	public class daoChuPeopleInfoForm : Form
	{
		public daoChuPeopleInfoForm()
		{
			this.InitializeComponent();
			this.TopMost = true;
			base.KeyPreview = true;
			this.Text += GlobalVariables.SharedVariable_softwareVER;
			CALBEVIK_JSON_SETTINGS settings = new CALBEVIK_JSON_SETTINGS().LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());
			string[] headers = new string[] { "报名号", "姓名", "身份证号码", "性别", "学校名称", "抽签结果", "中签序号", "中签时间" };
			this.dt = new normemex_class().get_dataTable(settings.SETTINGS_DATABASE, "SELECT choujiang_people_signUpNo, choujiang_people_name, choujiang_people_contact1, choujiang_people_planDataSheet, choujiang_people_school, choujiang_people_markPlanState, choujiang_people_no2, choujiang_people_selectedTime FROM choujiang_people" + this.CustomerID + " WHERE choujiang_people_invalid = @invalid ORDER BY choujiang_people_key", headers, new SqlParameter("@invalid", SqlDbType.Int) { Value = 1 });
			this.dataGridView1.DataSource = this.dt;
		}

		public int ExportToXls(string path)
		{
			HSSFWorkbook workbook = new HSSFWorkbook();
			ISheet sheet = workbook.CreateSheet("抽签结果");
			IRow header = sheet.CreateRow(0);
			for (int j = 0; j < this.dt.Columns.Count; j++)
			{
				// Row 0 holds the DataTable column names and data rows start at 1; the .xls format
				// caps a sheet at 65,536 rows, including this header.
				header.CreateCell(j, CellType.String).SetCellValue(this.dt.Columns[j].ColumnName);
			}
			for (int i = 0; i < this.dt.Rows.Count; i++)
			{
				IRow row = sheet.CreateRow(i + 1);
				for (int j = 0; j < this.dt.Columns.Count; j++)
				{
					object value = this.dt.Rows[i][j];
					// Every cell is written as text; dates use a four-digit year and a 24-hour
					// clock, and database nulls become empty strings through DBNull.ToString.
					row.CreateCell(j, CellType.String).SetCellValue(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value.ToString());
				}
			}
			// FileMode.Create replaces any existing file of the same name.
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				workbook.Write(fs);
			}
			workbook.Close();
			return this.dt.Rows.Count;
		}

		private void button_export_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "Excel 文件|*.xls";
				saveFileDialog.FileName = "抽签结果.xls";
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// Write errors, such as the file being open in another program, are reported in a
				// message box instead of propagating.
				try
				{
					int n = this.ExportToXls(saveFileDialog.FileName);
					MessageBox.Show("已经导出【" + n.ToString() + "】条数据。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				catch (Exception ex)
				{
					MessageBox.Show("导出失败：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		private void daoChuPeopleInfoForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}

		private void InitializeComponent()
		{
			this.dataGridView1 = new DataGridView();
			this.button_export = new Button();
			((System.ComponentModel.ISupportInitialize)this.dataGridView1).BeginInit();
			base.SuspendLayout();
			this.button_export.Location = new Point(16, 12);
			this.button_export.Name = "button_export";
			this.button_export.Size = new Size(100, 31);
			this.button_export.Text = "导出";
			this.button_export.UseVisualStyleBackColor = true;
			this.button_export.Click += this.button_export_Click;
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new Point(0, 56);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.Size = new Size(1200, 644);
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1200, 700);
			base.Controls.Add(this.button_export);
			base.Controls.Add(this.dataGridView1);
			base.Font = new Font("宋体", 12f);
			base.MinimizeBox = false;
			base.Name = "daoChuPeopleInfoForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "数据导出";
			base.KeyDown += this.daoChuPeopleInfoForm_KeyDown;
			((System.ComponentModel.ISupportInitialize)this.dataGridView1).EndInit();
			base.ResumeLayout(false);
		}

		private string CustomerID = "100888";

		private DataTable dt = new DataTable();

		private DataGridView dataGridView1;

		private Button button_export;
	}
}
