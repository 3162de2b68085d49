/*
 * Runs the draw in the main window over an eight-person pool (four male, four female, two schools)
 * and two rounds. 第一轮 has four places with nan 1, nv 3 and lists 2, and 第二轮 has three places with
 * nan and nv 0. A minimum of 0 seconds in the ini lets a second click on the start picture stop
 * the roll at once. Ready builds a main window and runs its ready command, answering any dialogs
 * with Cancel. Winners reads back the genders of the people marked with a round.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ChouJiang.Tests
{
    [Collection("program")]
    public class DrawTests
    {
        private readonly ProgramFolder program;

        public DrawTests(ProgramFolder program)
        {
            this.program = program;
            program.WriteSettings("1");
            program.WriteIni("comboBox_seconds", "0", "NeedRound", "2");
            program.Pool("B01", "男一", "男", "一中", "B02", "男二", "男", "一中", "B03", "男三", "男", "二中", "B04", "男四", "男", "二中",
                "B05", "女一", "女", "一中", "B06", "女二", "女", "一中", "B07", "女三", "女", "二中", "B08", "女四", "女", "二中");
            program.Round("第一轮", 4, 1, 3, 2);
            program.Round("第二轮", 3, 0, 0, 1);
        }

        private mainForm Ready()
        {
            mainForm form = new mainForm();
            Dialogs.Answer(() => form.Show());
            Dialogs.Answer(() => Private.Click(form, "准备就绪ToolStripMenuItem_Click"));
            return form;
        }

        private string[] Winners(string round)
        {
            // Takes planDataSheet, which holds the gender, for everyone marked with the round and
            // sorts it, so the check ignores draw order. The round name is concatenated into the
            // SQL.
            return program.Query("select choujiang_people_planDataSheet, choujiang_people_no2 from choujiang_people100888 where choujiang_people_markPlanState = '" + round + "'").Select(r => r[0]).OrderBy(g => g).ToArray();
        }

        [Fact]
        public void ReadyLoadsTheRoundsUpToOneOfNoPlacesAndThePool()
        {
            // A zero-place round follows the first two, and loading stops there. So NeedRound is 2
            // even though the ini says 3, and the page label reads 0000/0002.
            program.Round("第三轮", 0, 0, 0, 1);
            program.WriteIni("NeedRound", "3");
            mainForm form = Ready();
            Assert.Equal("0000/0002", Private.Get<Label>(form, "label_YeMa").Text);
            Assert.Equal(8, Private.Get<int>(form, "MaxPeopleSize"));
            Assert.Equal(2, Private.Get<int>(form, "NeedRound"));
            // Running ready again on a loaded window asks to initialise, and Yes resets
            // CurrentRound to 0.
            var seen = Dialogs.Answer(() => Private.Click(form, "准备就绪ToolStripMenuItem_Click"), DialogResult.Yes);
            Assert.Equal(new[] { "您确定初始化吗？" }, seen);
            Assert.Equal(0, Private.Get<int>(form, "CurrentRound"));
            form.Dispose();
        }

        [Fact]
        public void EachRoundDrawsItsQuotasAtRandomAndWritesItsWinners()
        {
            mainForm form = Ready();
            PictureBox start = Private.Get<PictureBox>(form, "pictureBox1");
            // The first click starts the roll timer for the first round. The second click stops it
            // at once, because the minimum is 0 seconds.
            Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Assert.True(Private.Get<Timer>(form, "timer_YaoHao").Enabled);
            Assert.Equal("第一轮", Private.Get<Label>(form, "label_titleTopMiddle").Text);
            Assert.Empty(Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click")));
            Assert.False(Private.Get<Timer>(form, "timer_YaoHao").Enabled);
            // The sorted genders show one male and three female winners, matching nan 1 and nv 3.
            Assert.Equal(new[] { "女", "女", "女", "男" }, Winners("第一轮"));

            // The next click starts the second round and moves the page label to 0002/0002; the
            // click after it draws that round's three winners.
            Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Assert.Equal("0002/0002", Private.Get<Label>(form, "label_YeMa").Text);
            Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Assert.Equal(3, Winners("第二轮").Length);
            // 8 − 4 − 3 leaves exactly one person at 谢谢参与, and every winner has a nonzero no2.
            Assert.Single(program.Query("select * from choujiang_people100888 where choujiang_people_markPlanState = '谢谢参与'"));
            Assert.Empty(program.Query("select * from choujiang_people100888 where choujiang_people_markPlanState <> '谢谢参与' and choujiang_people_no2 = 0"));

            // Once all rounds are drawn, a further click shows only this message.
            var seen = Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Assert.Equal(new[] { "所有轮次已经抽取完毕。" }, seen);
            form.Dispose();
        }

        [Fact]
        public void TheRollGoesOnUntilItsSecondsHavePassed()
        {
            // With a 30-second minimum the stop click comes too early: the timer keeps running and
            // no winner is written.
            program.WriteIni("comboBox_seconds", "30", "NeedRound", "2");
            mainForm form = Ready();
            Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Dialogs.Answer(() => Private.Click(form, "pictureBox1_Click"));
            Assert.True(Private.Get<Timer>(form, "timer_YaoHao").Enabled);
            Assert.Empty(Winners("第一轮"));
            form.Dispose();
        }
    }
}
