/*
 * Checks the 2048 board's sliding, merging and scoring, and its test for whether any move is left,
 * by setting board directly and calling Slide and CanMove.
 */
using System.Windows.Forms;
using Xunit;

namespace ChouJiang.Tests
{
    public class Game2048Tests
    {
        [Fact]
        public void ArrowsSlideAndMergeEachPairOnce()
        {
            game2048 game = new game2048();
            game.board = new int[,] { { 2, 2, 2, 2 }, { 4, 0, 4, 8 }, { 0, 0, 0, 2 }, { 0, 0, 0, 0 } };
            game.score = 0;
            // Left turns 2,2,2,2 into 4,4 and 4,_,4,8 into 8,8 without merging the new 8 a second
            // time. The score is 4+4+8 = 16, and no new tile is added.
            Assert.True(game.Slide(Keys.Left));
            Assert.Equal(new int[,] { { 4, 4, 0, 0 }, { 8, 8, 0, 0 }, { 2, 0, 0, 0 }, { 0, 0, 0, 0 } }, game.board);
            Assert.Equal(16, game.score);
            Assert.True(game.Slide(Keys.Down));
            Assert.Equal(new int[,] { { 0, 0, 0, 0 }, { 4, 0, 0, 0 }, { 8, 4, 0, 0 }, { 2, 8, 0, 0 } }, game.board);
            // Nothing can move on a second Down, so Slide returns false.
            Assert.False(game.Slide(Keys.Down));
            game.Dispose();
        }

        [Fact]
        public void AFullBoardWithoutPairsHasNoMove()
        {
            game2048 game = new game2048();
            game.board = new int[,] { { 2, 4, 2, 4 }, { 4, 2, 4, 2 }, { 2, 4, 2, 4 }, { 4, 2, 4, 2 } };
            Assert.False(game.CanMove());
            Assert.False(game.Slide(Keys.Up));
            // This makes [3,3] equal to its neighbours [3,2] and [2,3], so a merge becomes
            // possible.
            game.board[3, 3] = 4;
            Assert.True(game.CanMove());
            game.Dispose();
        }
    }
}
