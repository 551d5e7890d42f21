/*
 * Tests the high score table with the trial flag off. Saves go to a fresh temporary folder because
 * XDG_DATA_HOME points there, which .NET on Linux uses as local application data. Dispose restores
 * the variable and the flag, then deletes the folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using PokerStacker2;
using Xunit;

// High scores are kept in the full game only, so these tests turn the trial off
// and keep their storage device in a folder of their own
public class HighScoreTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put the variable back, including null when it was unset.
    /// </summary>
    private string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public HighScoreTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        Guide.IsTrialMode = false;
    }

    public void Dispose()
    {
        Guide.IsTrialMode = true;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    [Fact]
    public void SavedScoresAreLoadedAtTheStart()
    {
        new SaveScore("Poker Stacker 2").Save("Ann", 30);
        Assert.True(File.Exists(Path.Combine(folder, "Poker Stacker 2", "savegame.lst")));
        using (GameRun run = new GameRun().Started())
        {
            SaveScore table = run.Get<SaveScore>("highScore");
            // Ann's 30 sits between the entries of 40 and 20, so the loaded table stays in
            // descending score order.
            Assert.Equal(new[] { "Player 1", "Ann", "Player 2" }, table.nameArray);
            Assert.Equal(new[] { 40, 30, 20 }, table.scoreArray);
        }
    }

    [Fact]
    public void BetterScoreTakesItsPlaceAndPushesTheRestDown()
    {
        SaveScore table = new SaveScore("Poker Stacker 2");
        table.Save("Ann", 50);
        table.Save("Bob", 45);
        table.Save("Cy", 41);
        // Dee's 41 ties Cy's but does not get in, because the table holds three and a tie does not
        // push out the earlier entry.
        table.Save("Dee", 41);
        Assert.Equal(new[] { "Ann", "Bob", "Cy" }, table.nameArray);
        Assert.Equal(new[] { 50, 45, 41 }, table.scoreArray);
    }
}
