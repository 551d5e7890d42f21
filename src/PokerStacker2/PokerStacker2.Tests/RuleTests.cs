/*
 * Calls Game1's scoring, hint, levelling and row-removal methods directly on a game started
 * through GameRun. Fixed cards are laid with Row so that no result depends on the shuffle. Levels
 * are raised by calling LevelUp repeatedly, and the tests pin the thresholds this exposes: the
 * lowest pair that scores, the fall rate and the levels where hints stop. The last test checks
 * that the menu selection wraps at both ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using PokerStacker2;
using Xunit;

// The rules that play rests on, through Game1's own methods
public class RuleTests
{
    [Fact]
    public void EvaluatePokerHandScoresEveryRank()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Each hand is laid on row 0 over the one before it. The shuffled orders show that
            // card order in the row does not matter, and the ace counts low in A-2-3-4-5.
            var hands = new (string[] cards, int score, string total)[]
            {
                (new[] { "Ts", "Js", "Qs", "Ks", "As" }, 2000, "Royal Flush"),
                (new[] { "9h", "5h", "7h", "8h", "6h" }, 250, "Straight Flush"),
                (new[] { "9c", "9h", "2d", "9s", "9d" }, 125, "4-of-a-kind"),
                (new[] { "3c", "Kh", "3d", "Ks", "3s" }, 40, "Full House"),
                (new[] { "2d", "9d", "Jd", "4d", "Kd" }, 25, "Flush"),
                (new[] { "6c", "3h", "5d", "4s", "7s" }, 20, "Straight"),
                (new[] { "5c", "Ah", "3d", "4s", "2s" }, 20, "Straight"),
                (new[] { "Qc", "Qh", "3d", "Qs", "2s" }, 15, "3-of-a-kind"),
                (new[] { "Jc", "4h", "Jd", "4s", "2s" }, 10, "2 Pair"),
                (new[] { "2c", "Kh", "9d", "2s", "5s" }, 5, "Pair"),
                (new[] { "2c", "Kh", "9d", "Js", "5s" }, 0, ""),
            };
            foreach (var hand in hands)
            {
                run.Row(0, hand.cards);
                // EvaluatePokerHand returns the score and also writes the hand's name into
                // rowTotals for that row. A hand with nothing gives 0 and an empty name.
                Assert.Equal(hand.score, run.game.EvaluatePokerHand(0));
                Assert.Equal(hand.total, run.Get<string[]>("rowTotals")[0]);
            }
        }
    }

    [Fact]
    public void PairBelowTheMinimumTurnsFaceDownUntilTheNextLevel()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // level 4: a pair of eights or better
            run.game.LevelUp();
            run.game.LevelUp();
            run.game.LevelUp();
            run.Row(0, "7c", "7h", "2d", "Js", "4s");
            // Sevens fall short of the level-4 minimum, so the row scores nothing, is marked
            // frozen and its cards turn face down.
            run.game.EvaluateRow(0);
            Assert.Equal(0, run.Get<int>("score"));
            Assert.True(run.Get<bool[]>("frozenRows")[0]);
            Assert.True(run.Board[0, 0].faceDown);

            run.Row(1, "8c", "8h", "2c", "Jd", "4h");
            // A pair of eights meets the minimum and scores the usual 5.
            Assert.Equal(5, run.game.EvaluatePokerHand(1));

            // At level 5, Wait(750) runs two 500 ms steps. The frozen row is then released and
            // removed, so row 1's 8c drops into its place.
            run.game.LevelUp();
            run.Wait(750);
            Assert.False(run.Get<bool[]>("frozenRows")[0]);
            Assert.Equal(8, run.Board[0, 0].value);
        }
    }

    /// <summary>
    /// Builds a hand from space-separated card names, sorts it with the game's bubbleSort and
    /// returns the hint EvaluateForTip gives for it.
    /// </summary>
    private static string Tip(GameRun run, string cards)
    {
        // the falling card comes first
        BlockObject[] hand = Array.ConvertAll(cards.Split(' '), card => new BlockObject(run.game.Content, card));
        // Taken before sorting because bubbleSort reorders the array in place and its result is
        // not used.
        BlockObject lastCard = hand[0];
        run.game.bubbleSort(hand);
        return run.game.EvaluateForTip(hand, lastCard);
    }

    [Fact]
    public void EvaluateForTipHintsTheHandToGoFor()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            Assert.Equal(" Royal Flush", Tip(run, "As Ts Js Qs Ks"));
            Assert.Equal("Straight Flush", Tip(run, "9h 5h 6h 7h 8h"));
            Assert.Equal("     Flush", Tip(run, "Kc 2c 5c 7c 9c"));
            Assert.Equal("   Straight", Tip(run, "9d 5c 6h 7s 8s"));
            Assert.Equal("   Straight", Tip(run, "Ah 2c 3d 4s 5s"));
            Assert.Equal("  4 of a kind", Tip(run, "9d 9c 9h 9s Kd"));
            // The same four nines give no hint when the king is the falling card, and 5h with two
            // pairs below gives none either. A hint only names a hand the falling card is part of.
            // The leading spaces are part of each expected hint.
            Assert.Equal("", Tip(run, "Kd 9c 9h 9s 9d"));
            Assert.Equal("  Full House", Tip(run, "Kh 9c 9h 9s Kd"));
            Assert.Equal("  3 of a kind", Tip(run, "9d 9c 9h 2s Kd"));
            Assert.Equal("     2 Pair", Tip(run, "2h 2c 5d 9s 9d"));
            Assert.Equal("", Tip(run, "5h 2c 2d 9s 9d"));
            Assert.Equal("", Tip(run, "2h 5c 7d 9s Kd"));

            // no 2 pair from level 6, no 3 of a kind from level 21
            for (int level = 1; level < 6; level++)
                run.game.LevelUp();
            Assert.Equal("", Tip(run, "2h 2c 5d 9s 9d"));
            Assert.Equal("  3 of a kind", Tip(run, "9d 9c 9h 2s Kd"));
            for (int level = 6; level < 21; level++)
                run.game.LevelUp();
            Assert.Equal("", Tip(run, "9d 9c 9h 2s Kd"));
        }
    }

    [Fact]
    public void LevelUpRaisesTheMinimumHandAndTheFallRate()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            // Maps a level to the minimum pair rank and fall rate expected just after reaching it;
            // levels not listed are not checked. The rate goes back to -.01 at level 4 and eases
            // to -.005 at 16 before speeding up again.
            var changes = new Dictionary<int, (int, float)>
            {
                { 2, (2, -.01f) }, { 3, (2, -.015f) }, { 4, (8, -.01f) }, { 6, (10, -.01f) },
                { 8, (11, -.01f) }, { 10, (12, -.01f) }, { 12, (13, -.01f) }, { 14, (14, -.01f) },
                { 16, (15, -.005f) }, { 17, (15, -.01f) }, { 19, (15, -.015f) }, { 21, (15, -.02f) },
            };
            for (int level = 2; level <= 21; level++)
            {
                run.game.LevelUp();
                Assert.Equal(level, run.Get<int>("level"));
                if (changes.ContainsKey(level))
                    Assert.Equal(changes[level], (run.Get<int>("minimumHand"), run.Get<float>("fallRate")));
            }
            // LevelUp leaves five scoring rows needed for the next level, as
            // FiveScoringRowsLevelUp relies on.
            Assert.Equal(5, run.Get<int>("rowsUntilLevelUp"));
        }
    }

    [Fact]
    public void ShiftRowsDownReturnsTheRowToTheDeckAndDropsTheRowsAbove()
    {
        using (GameRun run = new GameRun().NewGame())
        {
            run.Row(0, "2c");
            run.Row(1, "2h", "5h", "9d", "Js", "Ks");
            // The gap in column 1 stays a gap when this row moves down.
            run.Row(2, "3c", null, "4d");
            run.Row(3, "6c");
            BlockObject removed = run.Board[2, 1];
            BlockObject next = run.Deck[0];
            int deckCount = run.Deck.Count;

            // Removing row 1 puts its five cards back in the deck, unfrozen and behind the card
            // due next. Every card above moves down one row in both the array and its position,
            // and row 0 is left alone.
            run.game.ShiftRowsDown(1);
            Assert.Equal(2, run.Board[0, 0].value);
            Assert.Equal(3, run.Board[0, 1].value);
            Assert.Equal(1, run.Board[0, 1].position.Y);
            Assert.Null(run.Board[1, 1]);
            Assert.Equal(4, run.Board[2, 1].value);
            Assert.Equal(6, run.Board[0, 2].value);
            Assert.Null(run.Board[0, 3]);
            Assert.Equal(deckCount + 5, run.Deck.Count);
            Assert.Contains(removed, run.Deck);
            Assert.False(removed.frozen);
            Assert.Same(next, run.Deck[0]);
        }
    }

    [Fact]
    public void MenuSelectionWrapsAround()
    {
        using (GameRun run = new GameRun().Started())
        {
            run.Press(Buttons.DPadUp);
            // Up from the first item wraps to the last, index 5 in the trial's menu.
            Assert.Equal(5, run.Get<int>("menuItemSelected"));
            run.Press(Buttons.DPadDown);
            Assert.Equal(0, run.Get<int>("menuItemSelected"));
        }
    }
}
