/*
 * Plays Game1 through GameRun, which feeds pad buttons frame by frame and reads private fields by
 * reflection, checking what each screen and each move in play leads to. Press gives each button
 * one frame down and one frame up, so every press counts as a single new press. Tests that need a
 * known board lay frozen cards with Row, which pulls matching cards out of the deck, then drop the
 * falling card and read the outcome.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PokerStacker2;
using Xunit;

// One test for each thing the game offers a player, played through Game1 as the program runs it
public class PlayTests
{
    [Fact]
    public void StartLoadsEveryAssetAndStartOpensTheMenu()
    {
        using (GameRun run = new GameRun())
        {
            Assert.Equal(Game1.gameState.splashScreen, run.State);
            run.Press(Buttons.Start);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
        }
    }

    [Fact]
    public void MenuMovesTheSelectionAndPicksNewGame()
    {
        using (GameRun run = new GameRun().Started())
        {
            run.Press(Buttons.DPadDown);
            Assert.Equal(1, run.Get<int>("menuItemSelected"));
            run.Press(Buttons.DPadUp, Buttons.Start);
            Assert.Equal(Game1.gameState.normal, run.State);
        }
    }

    [Fact]
    public void PlayMovesTheFallingCardAndLandsItOnTheFloor()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            BlockObject card = run.Moving;
            // 51 cards are left in the deck once the first card is falling, and that card starts
            // in column 2.
            Assert.Equal(51, run.Deck.Count);
            Assert.Equal(2, card.position.X);
            run.Press(Buttons.DPadLeft);
            Assert.Equal(1, card.position.X);

            // Down held speeds it; it can't move into a stacked column
            run.Row(0, "2s", null, null, null, null);
            for (int row = 1; row < 7; row++)
                run.Row(row, "3s", null, null, null, null);
            for (int i = 0; i < 8; i++)
                run.Frame(Buttons.DPadDown);
            // Eight frames with down held set the fall speed to -.15. The Y check confirms the
            // card is below the top of the column-0 stack, so the left press that follows is
            // blocked.
            Assert.Equal(-.15f, card.velocity.Y);
            Assert.True(card.position.Y < 7);
            run.Press(Buttons.DPadLeft);
            Assert.Equal(1, card.position.X);

            // The deck's first card is dealt next, so it becomes the moving card once this one
            // lands.
            BlockObject next = run.Deck[0];
            // Drop presses A, then runs up to 60 frames until the moving card changes, so the card
            // ends on row 0 of column 1 with nothing below it.
            run.Drop();
            Assert.Same(card, run.Board[1, 0]);
            Assert.Same(next, run.Moving);
        }
    }

    [Fact]
    public void FullRowScoresAndGoesBackIntoTheDeck()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Row 0 is missing only column 2, where the falling card starts. The 2c on row 1 is
            // there to show the rows above dropping after the row clears.
            run.Row(0, "As", "Ah", null, "Ks", "Kh");
            run.Row(1, "2c");
            run.Drop();
            int score = run.Get<int>("score");
            // The falling card comes from the shuffle, so the row scores 2 Pair for 10 unless the
            // card is an ace or king, which makes a Full House for 40. The chips value always
            // matches the score.
            Assert.Contains(run.Get<string[]>("rowTotals")[0], new[] { "2 Pair", "Full House" });
            Assert.Contains(score, new[] { 10, 40 });
            Assert.Equal(score, run.Get<Chips>("chips").value);

            int deckCount = run.Deck.Count;
            // Wait(2000) runs four 500 ms steps. Afterwards the scored row is gone: its five cards
            // are back in the deck and the 2c has dropped to row 0.
            run.Wait(2000);
            Assert.Equal(2, run.Board[0, 0].value);
            Assert.Equal(deckCount + 5, run.Deck.Count);
        }
    }

    [Fact]
    public void FourCardsInARowHintTheHandToGoFor()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // The falling card lands on the 9c in row 1. With 2h set as the next card, the hint
            // names the Full House that 2h would make with row 0's three nines and a two.
            run.Row(0, "9s", "9h", "9c", "2d");
            run.Next("2h");
            run.Drop();
            Assert.Equal("  Full House", run.Get<Bubble>("hintBubble").text);
        }
    }

    [Fact]
    public void FiveScoringRowsLevelUp()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Each row is missing only its column-2 card and already holds two pairs, so each of
            // the five drops completes a scoring row.
            run.Row(0, "As", "Ah", null, "Ks", "Kh");
            run.Row(1, "Ac", "Ad", null, "Kc", "Kd");
            run.Row(2, "Qs", "Qh", null, "Js", "Jh");
            run.Row(3, "Qc", "Qd", null, "Jc", "Jd");
            run.Row(4, "Ts", "Th", null, "9s", "9h");
            for (int i = 0; i < 5; i++)
                run.Drop();
            Assert.Equal(Game1.gameState.levelUp, run.State);
            Assert.Equal(2, run.Get<int>("level"));

            // A leaves the level-up screen, and the next card falls at level 2's rate of -.01.
            run.Press(Buttons.A);
            Assert.Equal(Game1.gameState.normal, run.State);
            Assert.Equal(-.01f, run.Moving.velocity.Y);
        }
    }

    [Fact]
    public void CardThatCannotEnterAFullColumnEndsTheGame()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Column 2, where cards start, is full from row 0 to row 6, so after the drop the next
            // card has no room and play ends.
            for (int row = 0; row < 7; row++)
                run.Row(row, null, null, "2s");
            run.Drop();
            Assert.Equal(Game1.gameState.gameOver, run.State);
            run.Press(Buttons.Back);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
        }
    }

    [Fact]
    public void PauseResumesAndQuitAsksFirst()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Start during play opens the menu as a pause, and A on its first item resumes.
            run.Press(Buttons.Start);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
            run.Press(Buttons.A);
            Assert.Equal(Game1.gameState.normal, run.State);

            // Back, then two ups from item 0 (wrapping past the top to item 4), then A, end on the
            // quit confirmation.
            run.Press(Buttons.Back, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
            Assert.Equal(Game1.gameState.confirmationExit, run.State);
            run.Press(Buttons.B);
            Assert.True(run.Get<bool>("gameInProgress"));
            // Asking again and accepting quits to the menu instead of closing the program, clears
            // the game in progress and puts the selection back on the first item.
            run.Press(Buttons.A, Buttons.A);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
            Assert.False(run.Get<bool>("gameInProgress"));
            Assert.Equal(0, run.Get<int>("menuItemSelected"));
        }
    }

    [Fact]
    public void InstructionsAndCreditsReturnToTheMenu()
    {
        using (GameRun run = new GameRun().Started())
        {
            // Item 1 opens the instructions. B returns to the menu with item 1 still selected, so
            // one more down and A reach item 2, the credits.
            run.Press(Buttons.DPadDown, Buttons.A);
            Assert.Equal(Game1.gameState.instructions, run.State);
            run.Press(Buttons.B, Buttons.DPadDown, Buttons.A);
            Assert.Equal(Game1.gameState.credits, run.State);
            run.Press(Buttons.Back);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
        }
    }

    [Fact]
    public void LeftAndRightChangeTheMusicVolumeFromZeroToHundred()
    {
        using (GameRun run = new GameRun().Started())
        {
            // Item 3 is the music volume. It moves in steps of 10 from 50, and MediaPlayer.Volume
            // follows as a fraction of 100.
            run.Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadRight);
            Assert.Equal(60, run.Get<int>("musicVolume"));
            Assert.Equal(.6f, MediaPlayer.Volume, 3);

            // it stops at 100 and at 0
            for (int i = 0; i < 5; i++)
                run.Press(Buttons.DPadRight);
            Assert.Equal(100, run.Get<int>("musicVolume"));
            for (int i = 0; i < 11; i++)
                run.Press(Buttons.DPadLeft);
            Assert.Equal(0, run.Get<int>("musicVolume"));
        }
    }

    [Fact]
    public void ExitGameAsksThenCloses()
    {
        using (GameRun run = new GameRun().Started())
        {
            bool exiting = false;
            run.game.Exiting += (sender, args) => exiting = true;
            // Two ups reach item 4. A asks for confirmation and B backs out to the menu, then A
            // asks again and the final A raises Exiting.
            run.Press(Buttons.DPadUp, Buttons.DPadUp, Buttons.A, Buttons.B);
            Assert.Equal(Game1.gameState.menuScreen, run.State);
            run.Press(Buttons.A);
            Assert.Equal(Game1.gameState.confirmationExit, run.State);
            run.Press(Buttons.A);
            Assert.True(exiting);
        }
    }
}
