/*
 * These tests check the first year and first game date that the two team classes expose as static
 * members; both share the same first game date.
 */
using System;
using RenneNor.ConstantsVSReadOnlyVariables.Teams;
using Xunit;

public class TeamsTests
{
    [Fact]
    public void TeamsExposeFirstYearAndFirstGame()
    {
        Assert.Equal(1883, Senators.FirstYear);
        Assert.Equal(1909, Canadiens.FirstYear);
        Assert.Equal(new DateTime(1917, 12, 17), Senators.FirstGame);
        Assert.Equal(new DateTime(1917, 12, 17), Canadiens.FirstGame);
    }
}
