using System;
using System.Drawing;
using System.Windows.Forms;

namespace ChouJiang
{
    // 2048 游戏：方向键滑动合并，每次有效移动后随机出现 2 或 4
    public class game2048 : Form
    {
        internal int[,] board = new int[4, 4];
        internal int score;
        private readonly Label[,] cells = new Label[4, 4];
        private readonly Label label_score = new Label();
        private readonly Random random = new Random();

        public game2048()
        {
            base.ClientSize = new Size(420, 470);
            base.Font = new Font("宋体", 12f);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "2048游戏" + GlobalVariables.SharedVariable_softwareVER;
            this.label_score.Location = new Point(10, 10);
            this.label_score.Size = new Size(400, 30);
            base.Controls.Add(this.label_score);
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    Label cell = new Label
                    {
                        Location = new Point(10 + c * 102, 50 + r * 102),
                        Size = new Size(96, 96),
                        TextAlign = ContentAlignment.MiddleCenter,
                        Font = new Font("Arial", 24f, FontStyle.Bold),
                        BackColor = Color.BurlyWood
                    };
                    this.cells[r, c] = cell;
                    base.Controls.Add(cell);
                }
            }
            this.AddTile();
            this.AddTile();
            this.ShowBoard();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            if (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down)
            {
                if (this.Slide(keyData))
                {
                    this.AddTile();
                }
                this.ShowBoard();
                if (!this.CanMove())
                {
                    MessageBox.Show("没有可以移动的方块了，游戏结束！得分：" + this.score, "2048游戏", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // 向一个方向滑动并合并，返回棋盘是否改变
        internal bool Slide(Keys direction)
        {
            bool changed = false;
            for (int line = 0; line < 4; line++)
            {
                int[] values = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    values[i] = this.Get(direction, line, i);
                }
                int[] merged = new int[4];
                bool[] justMerged = new bool[4];
                int n = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (values[i] == 0)
                    {
                        continue;
                    }
                    if (n > 0 && merged[n - 1] == values[i] && !justMerged[n - 1])
                    {
                        merged[n - 1] *= 2;
                        this.score += merged[n - 1];
                        justMerged[n - 1] = true;
                    }
                    else
                    {
                        merged[n++] = values[i];
                    }
                }
                for (int i = 0; i < 4; i++)
                {
                    changed |= merged[i] != values[i];
                    this.Set(direction, line, i, merged[i]);
                }
            }
            return changed;
        }

        // 第 line 行（列）沿移动方向的第 i 个格子
        private void Cell(Keys direction, int line, int i, out int r, out int c)
        {
            r = direction == Keys.Left || direction == Keys.Right ? line : (direction == Keys.Up ? i : 3 - i);
            c = direction == Keys.Up || direction == Keys.Down ? line : (direction == Keys.Left ? i : 3 - i);
        }

        private int Get(Keys direction, int line, int i)
        {
            this.Cell(direction, line, i, out int r, out int c);
            return this.board[r, c];
        }

        private void Set(Keys direction, int line, int i, int value)
        {
            this.Cell(direction, line, i, out int r, out int c);
            this.board[r, c] = value;
        }

        private void AddTile()
        {
            int empty = 0;
            foreach (int v in this.board)
            {
                if (v == 0)
                {
                    empty++;
                }
            }
            if (empty == 0)
            {
                return;
            }
            int k = this.random.Next(empty);
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    if (this.board[r, c] == 0 && k-- == 0)
                    {
                        this.board[r, c] = this.random.Next(10) == 0 ? 4 : 2;
                    }
                }
            }
        }

        internal bool CanMove()
        {
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    if (this.board[r, c] == 0 || (c < 3 && this.board[r, c] == this.board[r, c + 1]) || (r < 3 && this.board[r, c] == this.board[r + 1, c]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ShowBoard()
        {
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    this.cells[r, c].Text = this.board[r, c] == 0 ? "" : this.board[r, c].ToString();
                }
            }
            this.label_score.Text = "得分：" + this.score;
        }
    }
}
