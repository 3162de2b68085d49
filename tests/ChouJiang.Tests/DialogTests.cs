/*
 * Tests the round editor, the settings dialog, the results view and the export, all against the
 * shared program folder and database. Each instance starts from a freshly written settings file
 * and the shipped ini. It then loads a pool of three people: B01 is marked 第二轮, B03 is marked 第一轮,
 * and B02 keeps the pool's default 谢谢参与. Forms are driven by filling their private controls and
 * invoking their click handlers through Private, while Dialogs.Answer answers any dialogs they
 * raise. Outcomes are read back from the ini with Read and from the tables with Query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using Xunit;

namespace ChouJiang.Tests
{
    [Collection("program")]
    public class DialogTests
    {
        private readonly ProgramFolder program;

        public DialogTests(ProgramFolder program)
        {
            this.program = program;
            program.WriteSettings("1");
            program.WriteIni();
            program.Pool("B01", "张三", "男", "一中", "B02", "李四", "女", "一中", "B03", "王五", "男", "二中");
            // B03 gets the lower no2 (1100002 against B01's 1120001), and the results test expects
            // B03's row first.
            program.Execute("update choujiang_people100888 set choujiang_people_markPlanState = '第二轮', choujiang_people_no2 = 1120001 where choujiang_people_signUpNo = 'B01';"
                + "update choujiang_people100888 set choujiang_people_markPlanState = '第一轮', choujiang_people_no2 = 1100002 where choujiang_people_signUpNo = 'B03'");
        }

        /// <summary>
        /// Fills the five round fields of the form. The update test shows that nan is stored as
        /// tempNumber, nv as no2 and lists as no1.
        /// </summary>
        private void Round(SetRoundForm form, string title, int number, int nan, int nv, int lists)
        {
            Private.Get<TextBox>(form, "textBox_planName").Text = title;
            Private.Get<NumericUpDown>(form, "numericUpDown_planNumber").Value = number;
            Private.Get<NumericUpDown>(form, "numericUpDown_nan").Value = nan;
            Private.Get<NumericUpDown>(form, "numericUpDown_nv").Value = nv;
            Private.Get<NumericUpDown>(form, "numericUpDown_lists").Value = lists;
        }

        [Fact]
        public void RoundsAreAddedChangedAndDeletedAndNeedRoundFollows()
        {
            SetRoundForm form = new SetRoundForm();
            form.Show();
            DataGridView grid = Private.Get<DataGridView>(form, "dataGridView1");
            Round(form, "第一轮", 4, 1, 3, 2);
            Private.Click(form, "button_add_Click");
            Round(form, "第二轮", 3, 0, 0, 1);
            Private.Click(form, "button_add_Click");
            // NeedRound in the ini follows the number of rounds: it is 2 after the two adds and 1
            // after the delete below.
            Assert.Equal("2", program.Read("NeedRound"));
            // Update and delete act on the grid's current row, so it is set before each click.
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Round(form, "第一轮（男女）", 5, 2, 3, 2);
            Private.Click(form, "button_update_Click");
            grid.CurrentCell = grid.Rows[1].Cells[0];
            // Yes confirms the deletion prompt.
            Dialogs.Answer(() => Private.Click(form, "button_delete_Click"), DialogResult.Yes);
            // Only the updated first round remains, with invalid set to 1.
            Assert.Equal(new[] { new[] { "第一轮（男女）", "5", "2", "3", "2", "1" } }, program.Query("select choujiang_round_planName, choujiang_round_planNumber, choujiang_round_tempNumber, choujiang_round_no2, choujiang_round_no1, choujiang_round_invalid from choujiang_round100888"));
            Assert.Equal("1", program.Read("NeedRound"));
            form.Dispose();
        }

        [Fact]
        public void SettingsAreSavedAndTheMainWindowAppliesThemOnClose()
        {
            SystemSettingsForm form = new SystemSettingsForm();
            // settingControls maps each setting's key, the same key used in the ini, to its
            // control, so the test can fill controls by name.
            Dictionary<string, Control> controls = Private.Get<Dictionary<string, Control>>(form, "settingControls");
            Assert.Equal("义务教育学校招生电脑随机派位", controls["textBox_theme"].Text);
            Assert.Contains("_name", ((ComboBox)controls["comboBox02"]).Items.Cast<string>());
            controls["textBox_theme"].Text = "新一届派位";
            controls["comboBox_themeColor"].Text = "RGB(000,128,255)";
            controls["comboBox_seconds"].Text = "五";
            // A non-integer seconds value gives exactly one message and leaves the ini at its
            // shipped 3, so nothing is saved.
            Assert.Equal(new[] { "【最短摇号秒数】必须是整数！" }, Dialogs.Answer(() => Private.Click(form, "button_save_Click")));
            Assert.Equal("3", program.Read("comboBox_seconds"));
            controls["comboBox_seconds"].Text = "7";
            ((CheckBox)controls["bg_music"]).Checked = false;
            Dialogs.Answer(() => Private.Click(form, "button_save_Click"));
            // An unchecked box is stored as "0".
            Assert.Equal("0", program.Read("bg_music"));
            form.Dispose();

            mainForm main = new mainForm();
            // The menu handler shows the settings dialog modally, and Answer closes it with
            // Cancel. The main window still rereads the ini, taking the new theme, the colour
            // parsed from RGB(000,128,255) and the seconds value 7.
            Dialogs.Answer(() => Private.Click(main, "系统设置ToolStripMenuItem_Click"));
            Label title = Private.Get<Label>(main, "label_titleCenterMiddle");
            Assert.Equal("新一届派位", title.Text);
            Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), title.ForeColor.ToArgb());
            Assert.Equal("7", Private.Get<string>(main, "comboBox_seconds"));
            main.Dispose();
        }

        [Fact]
        public void TheWinnersAreShownByRoundAndNumber()
        {
            showResultForm form = new showResultForm();
            // Column 0 of dt holds the round and column 3 the name.
            DataTable dt = Private.Get<DataTable>(form, "dt");
            Assert.Equal(new[] { "第一轮|王五", "第二轮|张三" }, dt.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[3]));
            form.Dispose();
            // Once everyone is marked 谢谢参与, no row counts as a winner, so a fresh form's table is
            // empty.
            program.Execute("update choujiang_people100888 set choujiang_people_markPlanState = '谢谢参与'");
            form = new showResultForm();
            Assert.Empty(Private.Get<DataTable>(form, "dt").Rows);
            form.Dispose();
        }

        [Fact]
        public void ExportWritesEveryPersonAndTheResultIntoAnXls()
        {
            // A unique name per run keeps runs from overwriting one another's file.
            string path = Path.Combine(Path.GetTempPath(), "choujiang-export-" + Guid.NewGuid().ToString("N") + ".xls");
            daoChuPeopleInfoForm form = new daoChuPeopleInfoForm();
            // ExportToXls returns the number of people written: all three, including B02, who has
            // no round.
            Assert.Equal(3, form.ExportToXls(path));
            using (FileStream stream = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // LastRowNum is zero-based: the header is row 0 and the three people are rows 1 to
                // 3, with the name in column 1 and the state in column 5.
                Assert.Equal(3, sheet.LastRowNum);
                Assert.Equal("张三", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("第二轮", sheet.GetRow(1).GetCell(5).StringCellValue);
                Assert.Equal("谢谢参与", sheet.GetRow(2).GetCell(5).StringCellValue);
            }
            File.Delete(path);
            form.Dispose();
        }
    }
}
