/*
 * Checks ring rules on a launched scene: the turning direction across 0 degrees, when a plus ball
 * comes, how chained merges score with a combo, and how an unpaired plus waits.
 */
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void LeftOrRightTakesTheShorterWayAcrossZero()
    {
        Launch();
        // From 350 to 10 is a 20-degree step upward across zero, so it returns true. The reverse
        // returns false.
        Assert.True(board.LeftOrRight(350, 10));
        Assert.False(board.LeftOrRight(10, 350));
        Assert.True(board.LeftOrRight(10, 20));
        Assert.False(board.LeftOrRight(200, 100));
    }

    [Fact]
    public void AfterThreeSpawnsOnceTheRingHoldsMoreThanTwoComesAPlus()
    {
        Launch();
        Drop(3, 0);
        Drop(9, 90);
        Assert.False(scene.CentreBall.thisBall.plus);
        Drop(5, 180);
        Assert.False(scene.CentreBall.thisBall.plus);
        Drop(7, 270);
        var number = scene.CentreBall.thisBall.number;
        // After the fourth drop the centre ball is a number from 3 to 8. A plus comes only after
        // two more drops.
        Assert.InRange(number, 3, 8);
        Drop(4, 300);
        Assert.False(scene.CentreBall.thisBall.plus);
        Drop(4, 330);
        Assert.True(scene.CentreBall.thisBall.plus);
    }

    [Fact]
    public void ChainedMergesScoreWithTheCombo()
    {
        Launch();
        Drop(4, 0);
        Drop(6, 90);
        Drop(6, 270);
        Drop(4, 300);
        Drop(-1, 135);
        Assert.Equal("8", Ring);
        // The 6s merge first for 6·36·1 = 216. Then the 4s merge at combo 2 for 4·36·2 = 288.
        Assert.Equal(6 * 36 * 1 + 4 * 36 * 2, Board.score);
        Assert.Equal(new[] { "+216", "+288" }, scene.popups);
    }

    [Fact]
    public void PlusWithoutAPairStaysAndMergesLater()
    {
        Launch();
        Drop(2, 0);
        Drop(3, 180);
        Drop(-1, 90);
        // With no equal pair beside it, the plus stays in the ring. Dropping a 2 then gives it a
        // 2/2 pair, scoring 2·36 = 72.
        Assert.Equal("2 + 3", Ring);
        Assert.Equal(0, Board.score);
        Drop(2, 200);
        Assert.Equal("3 3", Ring);
        Assert.Equal(2 * 36, Board.score);
    }
}
