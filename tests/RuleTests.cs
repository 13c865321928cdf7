/*
 * Checks Ranking's experience thresholds: 30 for level 1, each later level about a fifth more (36,
 * 43, 52, 62), and 0 at level 60.
 */
using Xunit;

public class RuleTests
{
    [Fact]
    public void RankingThresholdsGrowByAFifthAndStopAtTheTopLevel()
    {
        Assert.Equal(30, Ranking.xpForLevel(1));
        Assert.Equal(new[] { 36, 43, 52, 62 }, new[] { Ranking.xpForLevel(2), Ranking.xpForLevel(3), Ranking.xpForLevel(4), Ranking.xpForLevel(5) });
        Assert.Equal(36, Ranking.xpForNextLevel(1));
        // 36 needed for level 2, minus 10 already held, gives 26.
        Assert.Equal(26, Ranking.xpToNextLevel(1, 10));
        Assert.Equal(0, Ranking.xpForLevel(60));
        Assert.Equal(0, Ranking.xpToNextLevel(60, 5));
    }
}
