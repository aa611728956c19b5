using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void TitleShows()
    {
        Assert.Contains("StartButton", Player.Screen());
        Assert.Equal(0, Player.ErrorCount);
    }
}
