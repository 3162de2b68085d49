/*
 * Tests the student import window against encrypted files written at run time into a temporary
 * folder, after the pool has been emptied. WriteFiles encrypts each plain line with the form's own
 * Encrypt and a fresh random key. Open points the form at the folder, clicks open and returns any
 * messages shown. Saving writes the parsed rows into the people table. After each test, Dispose
 * closes the form and removes the folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ChouJiang.Tests
{
    [Collection("program")]
    public class ImportTests : IDisposable
    {
        private readonly ProgramFolder program;
        /// <summary>
        /// Each test instance gets its own folder, so tests never read each other's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cj-import-" + Guid.NewGuid().ToString("N"));
        private readonly daoRuPeopleInfoForm form;

        public ImportTests(ProgramFolder program)
        {
            this.program = program;
            program.WriteSettings("1");
            program.Pool();
            form = new daoRuPeopleInfoForm();
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        // The education office's files: a key file and a student file whose every line is SM4-encrypted
        private void WriteFiles(params string[] plainLines)
        {
            Directory.CreateDirectory(folder);
            // The key is the Base64 text of a new Guid's 16 bytes.
            string key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            File.WriteAllText(Path.Combine(folder, "key.txt"), key);
            File.WriteAllLines(Path.Combine(folder, "student.txt"), plainLines.Select(l => (string)Private.Call(form, "Encrypt", l, key)));
        }

        private System.Collections.Generic.List<string> Open()
        {
            // Setting defaultfilePath directs the open handler to the test folder.
            Private.Set(form, "defaultfilePath", folder);
            return Dialogs.Answer(() => Private.Click(form, "button_open_Click"));
        }

        [Fact]
        public void OpenDecryptsAndParsesTheStudents()
        {
            // The type 3 and type 4 lines carry the district and school fields shared by the
            // students; only type==6 lines become rows.
            WriteFiles("type==3|610102|", "type==4|02|1001|第一中学|type==5|2|", "type==6|B001|张三|610102200901010011|男|", "type==6|B002|李四|610102200901010022|女|");
            Open();
            DataTable dt = Private.Get<DataTable>(form, "dt");
            Assert.Equal(2, dt.Rows.Count);
            // The mapping is: row number, signUpNo, name, ID, gender, then 02, 610102, 1001 and
            // the school name taken from the earlier lines.
            Assert.Equal(new object[] { "2", "B002", "李四", "610102200901010022", "女", "02", "610102", "1001", "第一中学" }, dt.Rows[1].ItemArray);
            // The grid is bound to this same table.
            Assert.Same(dt, Private.Get<DataGridView>(form, "dataGridView1").DataSource);
        }

        [Fact]
        public void AFolderWithoutTheFilesSaysSo()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "other.txt"), "");
            var seen = Open();
            // Exactly one message starting with this text appears when key.txt and student.txt are
            // missing.
            Assert.Single(seen.Where(s => s.StartsWith("加密文件目录选择错误")));
        }

        [Fact]
        public void ImportPutsTheStudentsIntoThePoolAndCountsRepeatedIdsAsNotImported()
        {
            // Here types 3 and 4 share one line, and it parses the same way.
            WriteFiles("type==3|610102|type==4|02|1001|第一中学|", "type==6|B001|张三|610102200901010011|男|", "type==6|B002|李四|610102200901010022|女|");
            Open();
            var seen = Dialogs.Answer(() => Private.Click(form, "button_save_Click"));
            Assert.Equal(new[] { "总共【2】条数据，已经成功导入【2】条数据。" }, seen);
            // The ID number is stored as contact1 and the gender as planDataSheet. Imported people
            // start at 谢谢参与 with invalid 1.
            Assert.Equal(new[] { "张三", "610102200901010011", "男", "谢谢参与", "1" }, program.Query("select choujiang_people_name, choujiang_people_contact1, choujiang_people_planDataSheet, choujiang_people_markPlanState, choujiang_people_invalid from choujiang_people100888 order by choujiang_people_key")[0]);

            // B001 repeats the earlier ID, so only B003 is added and one line is reported as not
            // imported, leaving three people.
            WriteFiles("type==6|B001|张三|610102200901010011|男|", "type==6|B003|王五|610102200901010033|男|");
            Open();
            seen = Dialogs.Answer(() => Private.Click(form, "button_save_Click"));
            Assert.Equal("总共【2】条数据，已经成功导入【1】条数据。有【1】条数据未导入，可能是身份证号码重复或其它原因！", seen.Last());
            Assert.Equal(3, program.Query("select * from choujiang_people100888").Count);
        }

        [Fact]
        public void EmptyingThePoolTakesTheCodeOfTheDayAndAYes()
        {
            program.Pool("B001", "张三", "男", "第一中学");
            // Clearing needs today's date as yyyyMMdd in textBoxPWD; any other code gives one
            // error message.
            Private.Get<TextBox>(form, "textBoxPWD").Text = "12345678";
            Assert.Equal(new[] { "验证码输入错误！" }, Dialogs.Answer(() => Private.Click(form, "button_deleteAll_Click")));
            Private.Get<TextBox>(form, "textBoxPWD").Text = DateTime.Now.ToString("yyyyMMdd");
            // Answering No to the confirmation leaves the pool unchanged; answering Yes below
            // empties it.
            Dialogs.Answer(() => Private.Click(form, "button_deleteAll_Click"), DialogResult.No);
            Assert.Single(program.Query("select * from choujiang_people100888"));
            var seen = Dialogs.Answer(() => Private.Click(form, "button_deleteAll_Click"), DialogResult.Yes);
            Assert.StartsWith("清空数据成功", seen.Last());
            Assert.Empty(program.Query("select * from choujiang_people100888"));
        }
    }
}
