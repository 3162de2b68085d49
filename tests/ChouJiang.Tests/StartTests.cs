/*
 * xUnit tests that drive the main window through its private members, using the Private helper to
 * read fields and invoke handlers. Dialogs.Answer runs an action, answers any message box it
 * raises and returns the texts shown. A shared ProgramFolder fixture supplies the program
 * directory and writes its settings files. The tests cover startup layout and files, the
 * database-mode check, the usage and exit dialogs, and keyboard shortcuts.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ChouJiang.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share the fixture and never run in parallel, which matters
    /// because they share files on disk and static GlobalVariables.
    /// </summary>
    [Collection("program")]
    public class StartTests
    {
        private readonly ProgramFolder program;

        public StartTests(ProgramFolder program)
        {
            this.program = program;
            // xUnit builds a new instance per test, so this rewrites settings and ini before each
            // one and undoes the theme change made by the key test.
            program.WriteSettings("1");
            program.WriteIni();
        }

        [Fact]
        public void StartOpensFullScreenWithTheThemeAndWritesTheMachineFiles()
        {
            // Deleting the file first makes the assertion below prove that showing the form wrote
            // it afresh.
            File.Delete(Path.Combine(program.Dir, "settings", "JiaMi.JSON"));
            mainForm form = new mainForm();
            // Show goes through Dialogs.Answer so a message box raised while loading is answered
            // instead of blocking the test.
            Dialogs.Answer(() => form.Show());
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal("义务教育学校招生电脑随机派位", Private.Get<Label>(form, "label_titleCenterMiddle").Text);
            Assert.NotNull(Private.Get<PictureBox>(form, "pictureBox_main").Image);
            Assert.Contains("MachineCode", File.ReadAllText(Path.Combine(program.Dir, "settings", "JiaMi.JSON")));
            Assert.Contains("[RegCode]", File.ReadAllText(Path.Combine(program.Dir, "settings", "RegCode.ini")));
            form.Dispose();
        }

        [Fact]
        public void LicensedModesStopAtTheLicenceCheck()
        {
            mainForm form = new mainForm();
            foreach (int mode in new[] { 2, 3 })
            {
                // The static mode outlives this form, so it is set back to 1 afterwards for the
                // other tests.
                GlobalVariables.SharedVariable_whichDatabase = mode;
                Private.Call(form, "initi_db");
                Assert.Equal("非常无法很", Private.Get<string>(form, "ACTIVATION_CODE"));
            }
            GlobalVariables.SharedVariable_whichDatabase = 1;
            form.Dispose();
        }

        [Fact]
        public void UsageShowsItsText()
        {
            mainForm form = new mainForm();
            var seen = Dialogs.Answer(() => Private.Click(form, "关于软件IToolStripMenuItem_Click"));
            Assert.Equal(new[] { "首先导入数据，然后设置摇号主题和中奖数量，最后准备就绪，就可以摇号了。" }, seen);
            form.Dispose();
        }

        [Fact]
        public void ExitAsksAndClosesOnlyOnYes()
        {
            mainForm form = new mainForm();
            Dialogs.Answer(() => form.Show());
            // Answering No must leave the form open; the Yes answer below must dispose it.
            var seen = Dialogs.Answer(() => Private.Click(form, "退出系统ToolStripMenuItem_Click"), DialogResult.No);
            Assert.Equal(new[] { "您确定要退出系统吗？" }, seen);
            Assert.False(form.IsDisposed);
            Dialogs.Answer(() => Private.Click(form, "退出系统ToolStripMenuItem_Click"), DialogResult.Yes);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void KeysSwitchTheWindowModesPicturesAndMusicAndReloadTheSettings()
        {
            mainForm form = new mainForm();
            Dialogs.Answer(() => form.Show());
            // D makes the window sizable and A restores the borderless full-screen style.
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.D));
            Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.A));
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            PictureBox background = Private.Get<PictureBox>(form, "pictureBox_main");
            System.Drawing.Image before = background.Image;
            // PageDown must load a different image object into the background.
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.PageDown));
            Assert.NotSame(before, background.Image);
            // M toggles the music flag, so two presses return it to true.
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.M));
            Assert.False(Private.Get<bool>(form, "bg_music_one_time"));
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.M));
            Assert.True(Private.Get<bool>(form, "bg_music_one_time"));
            // The new theme is written to the ini first, so the label change shows that U reloads
            // settings from disk.
            program.WriteIni("textBox_theme", "第二届摇号");
            Private.Call(form, "mainForm_KeyDown", form, new KeyEventArgs(Keys.U));
            Assert.Equal("第二届摇号", Private.Get<Label>(form, "label_titleCenterMiddle").Text);
            form.Dispose();
        }
    }
}
