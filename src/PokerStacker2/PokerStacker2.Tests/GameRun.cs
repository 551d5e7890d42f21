extern alias game;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PokerStacker2;
using GamePad = game::Microsoft.Xna.Framework.Input.GamePad;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs Game1 frame by frame as its own loop would, pressing the stand-in pad,
// and reads its private fields to check the results.
public sealed class GameRun : IDisposable
{
    /// <summary>
    /// Each test builds its own game, and Dispose releases it, so no game state carries over
    /// between tests.
    /// </summary>
    public Game1 game = new Game1();

    public GameRun()
    {
        // Test runs may have no active window; without this, each frame could sleep for the
        // inactive delay.
        game.InactiveSleepTime = TimeSpan.Zero;
        // The first frame initializes the game and loads its content, leaving it on the splash
        // screen.
        game.RunOneFrame();
    }

    public void Frame(params Buttons[] held)
    {
        // The pad state is static and shared by every game, which is why test parallelization is
        // off for the whole assembly.
        GamePad.heldButtons = held;
        try
        {
            game.RunOneFrame();
        }
        finally
        {
            // Released in finally so that a frame that throws leaves no button held for the next
            // frame or test.
            GamePad.heldButtons = new Buttons[0];
        }
    }

    public void Press(params Buttons[] buttons)
    {
        foreach (Buttons button in buttons)
        {
            Frame(button);
            // An empty frame releases the button between presses, as a player would.
            Frame();
        }
    }

    // Start on the splash screen opens the menu
    public GameRun Started()
    {
        Press(Buttons.Start);
        return this;
    }

    // A on the menu's first item
    public GameRun NewGame()
    {
        Started().Press(Buttons.A);
        return this;
    }

    // A drops the falling card; the frames run until it has landed
    public void Drop()
    {
        BlockObject falling = Moving;
        Press(Buttons.A);
        // Capped at 60 frames. It stops once a new card is falling or play has left the normal
        // state, for example on game over or level up.
        for (int i = 0; i < 60 && Moving == falling && State == Game1.gameState.normal; i++)
            Frame();
    }

    public T Get<T>(string name)
    {
        // The name must match a private instance field of Game1. After a rename, GetField returns
        // null and this throws a NullReferenceException.
        return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
    }

    public Game1.gameState State
    {
        get { return Get<Game1.gameState>("state"); }
    }

    public BlockObject Moving
    {
        get { return Get<BlockObject>("movingBlock"); }
    }

    public List<BlockObject> Deck
    {
        get { return Get<List<BlockObject>>("deckBlocks"); }
    }

    public BlockObject[,] Board
    {
        get { return Get<BlockObject[,]>("staticBlocks"); }
    }

    // Takes a card out of the deck, where it is there, as play deals it
    public BlockObject Card(string name)
    {
        BlockObject card = new BlockObject(game.Content, name);
        // The card is matched on value and suit and taken out of the deck, so the deck never deals
        // a second copy of a card on the board.
        BlockObject dealt = Deck.Find(b => b.value == card.value && b.suit == card.suit);
        if (dealt != null)
        {
            Deck.Remove(dealt);
            return dealt;
        }
        return card;
    }

    // Lays cards on a row from the left, as play could have left them; null leaves a space
    public void Row(int row, params string[] names)
    {
        for (int column = 0; column < names.Length; column++)
        {
            if (names[column] != null)
            {
                BlockObject card = Card(names[column]);
                card.position = new Vector2(column, row);
                card.frozen = true;
                Board[column, row] = card;
            }
        }
    }

    // The card that the deck deals next, as a shuffle could have put it
    public void Next(string name)
    {
        Deck.Insert(0, Card(name));
    }

    // Time passing for the board's pauses, in steps the timers count
    public void Wait(int milliseconds)
    {
        // The timers only see 500 ms steps, so 750 runs two steps (1000 ms) and 2000 runs four.
        for (; milliseconds > 0; milliseconds -= 500)
            game.UpdateDramaticPause(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
    }

    public void Dispose()
    {
        game.Dispose();
    }
}
