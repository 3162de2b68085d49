using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace ChouJiang
{
	public class showResultForm : Form
	{
		public showResultForm()
		{
			this.InitializeComponent();
			this.TopMost = true;
			base.KeyPreview = true;
			this.Text += GlobalVariables.SharedVariable_softwareVER;
			CALBEVIK_JSON_SETTINGS settings = new CALBEVIK_JSON_SETTINGS().LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());
			string[] headers = new string[] { "中签轮次", "中签序号", "报名号", "姓名", "性别", "学校名称" };
			this.dt = new normemex_class().get_dataTable(settings.SETTINGS_DATABASE, "SELECT choujiang_people_markPlanState, choujiang_people_no2, choujiang_people_signUpNo, choujiang_people_name, choujiang_people_planDataSheet, choujiang_people_school FROM choujiang_people" + this.CustomerID + " WHERE choujiang_people_markPlanState <> @markPlanState AND choujiang_people_invalid = @invalid ORDER BY choujiang_people_markPlanState, choujiang_people_no2", headers, new SqlParameter("@markPlanState", SqlDbType.NVarChar, 100) { Value = "谢谢参与" }, new SqlParameter("@invalid", SqlDbType.Int) { Value = 1 });
			this.dataGridView1.DataSource = this.dt;
		}

		private void showResultForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}

		private void InitializeComponent()
		{
			this.dataGridView1 = new DataGridView();
			((System.ComponentModel.ISupportInitialize)this.dataGridView1).BeginInit();
			base.SuspendLayout();
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1000, 640);
			base.Controls.Add(this.dataGridView1);
			base.Font = new Font("宋体", 12f);
			base.MinimizeBox = false;
			base.Name = "showResultForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "中签展示";
			base.KeyDown += this.showResultForm_KeyDown;
			((System.ComponentModel.ISupportInitialize)this.dataGridView1).EndInit();
			base.ResumeLayout(false);
		}

		private string CustomerID = "100888";

		private DataTable dt = new DataTable();

		private DataGridView dataGridView1;
	}
}
