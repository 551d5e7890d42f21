/*
 * Checks what trial mode changes. Guide.IsTrialMode stays true except inside one try block. In the
 * trial the menu gains a last item that only leads to the buy error, because no profile is signed
 * in. Play also stops at level 3 on a screen where X leads to the same error.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PokerStacker2;
using Xunit;

// The trial stays in force: no profile signs in, so nothing can be bought
public class TrialTests
{
    [Fact]
    public void UnlockFullGameIsOnlyInTheTrialAndNeedsAProfileThatCanBuy()
    {
        using (GameRun run = new GameRun().Started())
        {
            try
            {
                // With the trial off the menu has five items, so up from the first wraps to 4. The
                // finally restores the flag even if the assert fails.
                Guide.IsTrialMode = false;
                run.Press(Buttons.DPadUp);
                Assert.Equal(4, run.Get<int>("menuItemSelected"));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            run.Press(Buttons.DPadDown);
            Assert.Equal(5, run.Get<int>("menuItemSelected"));
            run.Press(Buttons.A);
            Assert.Equal(Game1.gameState.buyError, run.State);
            run.Press(Buttons.B);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
        }
    }

    [Fact]
    public void TrialEndsAtTheThirdLevelOnTheBuyScreen()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            run.game.LevelUp();
            run.game.LevelUp();
            // Two LevelUp calls reach level 3, and A on the level-up screen leads to the
            // trial-over screen instead of play.
            run.Press(Buttons.A);
            Assert.Equal(Game1.gameState.trialOver, run.State);
            run.Press(Buttons.X);
            Assert.Equal(Game1.gameState.buyError, run.State);

            // B clears the buy error and A leaves the trial-over screen. After two more levels, A
            // and then Back end on game over, which B leaves for the menu.
            run.Press(Buttons.B, Buttons.A);
            run.game.LevelUp();
            run.game.LevelUp();
            run.Press(Buttons.A, Buttons.Back);
            Assert.Equal(Game1.gameState.gameOver, run.State);
            run.Press(Buttons.B);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
        }
    }
}
