/*
 * Runs a falling-card poker puzzle on XNA. Cards from a shuffled 52-card deck drop one at a time
 * into a grid five columns wide and seven rows high, and each filled row is scored as a five-card
 * poker hand. Update and Draw both switch on the current gameState, so a new screen needs a case
 * in each. During play, UpdateNormal moves and lands the falling card and EvaluateRow scores a
 * filled row through EvaluatePokerHand. A scored row is removed by ShiftRowsDown, either at once
 * or after a timer that UpdateDramaticPause counts down. LevelUp raises the fall speed and the
 * lowest pair that scores, and schedules the frozen zero-score rows for removal.
 */
namespace PokerStacker2
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The screens and phases the game moves between. The state field starts at splashScreen
        /// because that member is first, and nothing else may run before it, since the controller
        /// is only created there.
        /// </summary>
        public enum gameState
        {
            splashScreen,
            menuScreen,
            instructions,
            credits,
            normal,
            levelUp,
            gameOver,
            trialOver,
            buyError,
            confirmationExit
        }

        /// <summary>
        /// Requested back-buffer size. Initialize copies the actual viewport into viewportRect, and
        /// every full-screen texture is stretched to that rectangle.
        /// </summary>
        private const int ScreenWidth = 1280;
        private const int ScreenHeight = 720;
        /// <summary>
        /// Rows are indexed from the bottom (row 0) upward. A new card enters at Y 7.9, which is
        /// above the top row index of 6, so a card that cannot enter row 6 ends the game.
        /// </summary>
        private const int NUM_ROWS = 7;
        /// <summary>
        /// The number of scored rows needed for each level. rowsUntilLevelUp counts down from this
        /// value.
        /// </summary>
        private const int ROWS_PER_LEVEL = 5;

        private GraphicsDeviceManager graphics;
        private Rectangle viewportRect;

        private SpriteBatch spriteBatch;

        private Texture2D tableTexture;
        private Texture2D carpetTexture;
        private Texture2D instructionsTexture; 
        private Texture2D creditsTexture;
        private Texture2D goalPostTexture;
        private Texture2D menuScreenBackground;
        private Texture2D faceDownDeck;
        private Texture2D splashScreenBackground;
        private Texture2D confirmationBoxTexture;
        private Texture2D levelUpTexture;
        private Texture2D gameOverTexture;

        /// <summary>
        /// Keyed by controller button letter: "A", "B" and "X".
        /// </summary>
        private SortedList<string, Texture2D> buttonTextures = new SortedList<string, Texture2D>();
        /// <summary>
        /// Keyed by the exact strings that EvaluatePokerHand stores in rowTotals.
        /// DrawBurstsAndBubbles looks them up by indexer, so any string it stores must appear here.
        /// </summary>
        private SortedList<string, Texture2D> burstTextures = new SortedList<string, Texture2D>();
        /// <summary>
        /// Keyed by names matching the minimumHand values that LevelUp sets, plus "2Pair" for the
        /// case where no single pair scores.
        /// </summary>
        private SortedList<string, Texture2D> minHandTexture = new SortedList<string, Texture2D>();

        /// <summary>
        /// Stays null until UpdateSplashScreen sees Start pressed on a pad. For that reason Update
        /// skips controller.Update while on the splash screen.
        /// </summary>
        private Controller controller;

        private SpriteFont tinyFont;
        private SpriteFont smallFont;
        private SpriteFont bigFont;

        // The block that's falling
        private BlockObject movingBlock;

        // The 7 rows worth of blocks on the board. Each row can hold 5 blocks
        private string[] rowTotals = new string[NUM_ROWS];
        /// <summary>
        /// True for a filled row whose hand scored zero. Its cards are drawn flipped, and the row
        /// stays on the board until LevelUp schedules it for removal.
        /// </summary>
        private bool[] frozenRows = new bool[NUM_ROWS];
        /// <summary>
        /// Milliseconds left before ShiftRowsDown removes the row, where 0 means no removal is
        /// pending. The timer is set to 2000 after a scoring hand and to 750 when a level up clears
        /// frozen rows.
        /// </summary>
        private int[] rowTimers = new int[NUM_ROWS];

        // The whole deck
        private List<BlockObject> deckBlocks = new List<BlockObject>();

        // This grid maintains all of the blocks, starting at the bottom
        private BlockObject[,] staticBlocks = new BlockObject[5, NUM_ROWS];

        /// <summary>
        /// Shows the running score, which EvaluateRow pushes in through SetValue.
        /// </summary>
        private Chips chips;
        /// <summary>
        /// EvaluateRow clears the hint on every landing, and Evaluate4Cards fills it again when a
        /// four-card row has a hand worth going for.
        /// </summary>
        private Bubble hintBubble;

        // The music and sound effects
        private Song myMusic;
        /// <summary>
        /// Sound effects keyed by name. SortedList's indexer throws on an unknown key, so every
        /// name used by the evaluators must be one that LoadContent adds.
        /// </summary>
        private SortedList<string, SoundClass> soundList = new SortedList<string, SoundClass>();
        /// <summary>
        /// Percent from 0 to 100, changed in steps of 10. MediaPlayer.Volume takes a value from 0
        /// to 1, so it is divided by 100f before use.
        /// </summary>
        private int musicVolume = 50;

        private int score = 0;
        /// <summary>
        /// The menu rows are 0 for new game or resume, 1 for instructions, 2 for credits, 3 for
        /// music volume, 4 for exit or quit, and 5 for unlock, which appears only in trial mode.
        /// </summary>
        private int menuItemSelected = 0;
        private int level;
        private int rowsUntilLevelUp;
        /// <summary>
        /// The lowest rank that can form a scoring single pair, counted from 2 up to 14 for aces.
        /// At 15 no single pair scores, so two pair is the smallest scoring hand.
        /// </summary>
        private int minimumHand;

        /// <summary>
        /// Six items in trial mode, which adds the unlock row. Otherwise five.
        /// </summary>
        private int numMenuItems = 5;

        // Track which state the game is in and the state that we came from
        private gameState state;
        /// <summary>
        /// The state that play returns to when a paused game is resumed from the menu.
        /// </summary>
        private gameState previousState;

        /// <summary>
        /// Loaded when Start is pressed on the splash screen and saved on game over or on quitting
        /// a paused game. The menu shows its first three entries.
        /// </summary>
        private SaveScore highScore;
        /// <summary>
        /// True only while a game is paused at the menu. Resuming clears it again, so it means that
        /// a paused game is waiting, not that play is running.
        /// </summary>
        private bool gameInProgress = false;

        // How fast the rows fall
        private float fallRate = -.005f;
        /// <summary>
        /// Shared by the deck shuffle and by the random reinsertion of removed cards in
        /// ShiftRowsDown.
        /// </summary>
        private Random rand = new Random();

        /// <summary>
        /// Constructor.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // The Guide and Gamer calls used for trial mode, the marketplace and sign-in need the
            // gamer services component registered.
            Components.Add(new GamerServicesComponent(this));

            // The preferred size is applied when the graphics device is created.
            graphics.PreferredBackBufferWidth = ScreenWidth;
            graphics.PreferredBackBufferHeight = ScreenHeight;
        }

        /// <summary>
        /// Clear all the rows on the board
        /// </summary>
        public void initStaticBlocks()
        {
            // Resets all seven rows. An empty rowTotals entry means no burst is drawn for that
            // row, and a zero timer means no removal is pending.
            for (int i = 0; i < NUM_ROWS; i++)
            {
                rowTotals[i] = "";
                frozenRows[i] = false;
                rowTimers[i] = 0;
                for (int j = 0; j < 5; j++)
                {
                    staticBlocks[j, i] = null;
                }
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Set up the viewport rectangle for draws
            viewportRect = new Rectangle(
                0,
                0,
                this.graphics.GraphicsDevice.Viewport.Width,
                this.graphics.GraphicsDevice.Viewport.Height);
            // The high score table is not loaded here. UpdateSplashScreen loads it once a player
            // presses Start.
            highScore = new SaveScore("Poker Stacker 2");

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(this.GraphicsDevice);

            tableTexture = Content.Load<Texture2D>("PokerTable");
            carpetTexture = Content.Load<Texture2D>("Carpet");
            goalPostTexture = Content.Load<Texture2D>("GoalPosts");
            instructionsTexture = Content.Load<Texture2D>("Instructions");
            creditsTexture = Content.Load<Texture2D>("Credits");
            splashScreenBackground = Content.Load<Texture2D>("SplashBackground");
            menuScreenBackground = Content.Load<Texture2D>("MenuBackground");
            confirmationBoxTexture = Content.Load<Texture2D>("ConfirmationBox");
            faceDownDeck = Content.Load<Texture2D>("Deck");
            tinyFont = Content.Load<SpriteFont>(@"Fonts/TinyFont");
            smallFont = Content.Load<SpriteFont>(@"Fonts/SmallFont");
            bigFont = Content.Load<SpriteFont>(@"Fonts/BigFont");
            chips = new Chips(Content);
            hintBubble = new Bubble(Content);

            // music
            myMusic = Content.Load<Song>(@"Music/NewTriple2");
            // The song loops. It is started only when nothing is already playing, so a reload does
            // not restart it.
            MediaPlayer.IsRepeating = true;
            if (MediaPlayer.State != MediaState.Playing)
            {
                MediaPlayer.Play(myMusic);
            }
            // The default of 50 becomes a player volume of 0.5.
            MediaPlayer.Volume = musicVolume / 100f;

            // sound effects
            soundList.Add("tick", new SoundClass(Content.Load<SoundEffect>(@"Sounds/sound6")));
            soundList["tick"].si.Volume = .4f;

            soundList.Add("pop", new SoundClass(Content.Load<SoundEffect>(@"Sounds/bottle_pop_2")));
            soundList.Add("sigh", new SoundClass(Content.Load<SoundEffect>(@"Sounds/sigh")));
            soundList.Add("shuffle", new SoundClass(Content.Load<SoundEffect>(@"Sounds/shuffle-cards-1")));
            soundList.Add("Clapping", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Clapping")));
            soundList.Add("pssst", new SoundClass(Content.Load<SoundEffect>(@"Sounds/pssst-2")));
            soundList.Add("clear-throat", new SoundClass(Content.Load<SoundEffect>(@"Sounds/clearing-throat-3")));
            soundList.Add("nothing", new SoundClass(Content.Load<SoundEffect>(@"Sounds/page_turn_2-softer")));
            soundList.Add("pair-too-low", new SoundClass(Content.Load<SoundEffect>(@"Sounds/pair-too-low")));

            // Announcements for each hand type, played by EvaluatePokerHand.
            soundList.Add("pair", new SoundClass(Content.Load<SoundEffect>(@"Sounds/pair")));
            soundList.Add("2-pair", new SoundClass(Content.Load<SoundEffect>(@"Sounds/2-pair")));
            soundList.Add("3-of-a-kind", new SoundClass(Content.Load<SoundEffect>(@"Sounds/3-of-a-kind")));
            soundList.Add("straight", new SoundClass(Content.Load<SoundEffect>(@"Sounds/straight")));
            soundList.Add("flush", new SoundClass(Content.Load<SoundEffect>(@"Sounds/flush")));
            soundList.Add("full-house", new SoundClass(Content.Load<SoundEffect>(@"Sounds/full-house")));
            soundList.Add("4-of-a-kind", new SoundClass(Content.Load<SoundEffect>(@"Sounds/4-of-a-kind")));
            soundList.Add("straight-flush", new SoundClass(Content.Load<SoundEffect>(@"Sounds/straight-flush")));
            soundList.Add("royal-flush", new SoundClass(Content.Load<SoundEffect>(@"Sounds/royal-flush")));

            // One announcement per rank, played by EvaluatePokerHand when a single pair meets
            // minimumHand.
            soundList.Add("Aces", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Aces")));
            soundList.Add("Kings", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Kings")));
            soundList.Add("Queens", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Queens")));
            soundList.Add("Jacks", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Jacks")));
            soundList.Add("Tens", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Tens")));
            soundList.Add("Nines", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Nines")));
            soundList.Add("Eights", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Eights")));
            soundList.Add("Sevens", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Sevens")));
            soundList.Add("Sixes", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Sixes")));
            soundList.Add("Fives", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Fives")));
            soundList.Add("Fours", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Fours")));
            soundList.Add("Threes", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Threes")));
            soundList.Add("Twos", new SoundClass(Content.Load<SoundEffect>(@"Sounds/Twos")));

            // Whispered hints, played by EvaluateForTip when the falling card could complete a
            // four-card row.
            soundList.Add("GoFor2pair", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoFor2pair")));
            soundList.Add("GoFor3ofakind", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoFor3ofakind")));
            soundList.Add("GoForStraight", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoForStraight")));
            soundList.Add("GoForFlush", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoForFlush")));
            soundList.Add("GoForFullHouse", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoForFullHouse")));
            soundList.Add("GoFor4ofakind", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoFor4ofakind")));
            soundList.Add("GoForStraightFlush", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoForStraightFlush")));
            soundList.Add("GoForRoyalFlush", new SoundClass(Content.Load<SoundEffect>(@"Whispers/GoForRoyalFlush")));

            // button textures
            buttonTextures.Add("A", Content.Load<Texture2D>(@"Buttons/xboxControllerButtonA"));
            buttonTextures.Add("B", Content.Load<Texture2D>(@"Buttons/xboxControllerButtonB"));
            buttonTextures.Add("X", Content.Load<Texture2D>(@"Buttons/xboxControllerButtonX"));
            // hand evaluation textures
            burstTextures.Add("Pair", Content.Load<Texture2D>(@"Bursts/Pair"));
            burstTextures.Add("2 Pair", Content.Load<Texture2D>(@"Bursts/2 Pair"));
            burstTextures.Add("3-of-a-kind", Content.Load<Texture2D>(@"Bursts/3-of-a-kind"));
            burstTextures.Add("Straight", Content.Load<Texture2D>(@"Bursts/Straight"));
            burstTextures.Add("Flush", Content.Load<Texture2D>(@"Bursts/Flush"));
            burstTextures.Add("Full House", Content.Load<Texture2D>(@"Bursts/Full House"));
            burstTextures.Add("4-of-a-kind", Content.Load<Texture2D>(@"Bursts/4-of-a-kind"));
            burstTextures.Add("Straight Flush", Content.Load<Texture2D>(@"Bursts/Straight Flush"));
            burstTextures.Add("Royal Flush", Content.Load<Texture2D>(@"Bursts/Royal Flush"));

            // other stuff
            levelUpTexture = Content.Load<Texture2D>(@"LevelUp");
            // One texture for each minimumHand value from 2 to 14 that LevelUp sets. "2Pair"
            // covers the value 15.
            minHandTexture.Add("2s", Content.Load<Texture2D>(@"MinHand/MinHand2s"));
            minHandTexture.Add("8s", Content.Load<Texture2D>(@"MinHand/MinHand8s"));
            minHandTexture.Add("10s", Content.Load<Texture2D>(@"MinHand/MinHand10s"));
            minHandTexture.Add("Jacks", Content.Load<Texture2D>(@"MinHand/MinHandJacks"));
            minHandTexture.Add("Queens", Content.Load<Texture2D>(@"MinHand/MinHandQueens"));
            minHandTexture.Add("Kings", Content.Load<Texture2D>(@"MinHand/MinHandKings"));
            minHandTexture.Add("Aces", Content.Load<Texture2D>(@"MinHand/MinHandAces"));
            minHandTexture.Add("2Pair", Content.Load<Texture2D>(@"MinHand/MinHand2Pair"));
            gameOverTexture = Content.Load<Texture2D>("GameOver");
        }

        /// <summary>
        /// Build and shuffle the deck
        /// </summary>
        public void ShuffleDeck()
        {
            // Plays on every new game, because StartNewGame always calls this method.
            soundList["shuffle"].Play();

            // 52 cards in a deck
            deckBlocks.Clear();
            // Each code is a rank character, with T for ten, followed by a suit letter.
            // BlockObject takes its card from this code, so every card appears exactly once.
            string[] blockStringArray =
                {
                "As","Ks","Qs","Js","Ts","9s","8s","7s","6s","5s","4s","3s","2s",
                "Ah","Kh","Qh","Jh","Th","9h","8h","7h","6h","5h","4h","3h","2h",
                "Ac","Kc","Qc","Jc","Tc","9c","8c","7c","6c","5c","4c","3c","2c",
                "Ad","Kd","Qd","Jd","Td","9d","8d","7d","6d","5d","4d","3d","2d"
                };
            foreach (string i in blockStringArray)
            {
                deckBlocks.Add(new BlockObject(Content, i));
            }

            // To "randomize" the blocks, I'm going to swap each block with 
            // with a randomly selected block 250 times
            int p1, p2;
            BlockObject tempBlock;
            // Performs 250 swaps of two randomly chosen positions. When p1 equals p2 a swap leaves
            // the deck unchanged.
            for (int i = 0; i < 250; i++)
            {
                p1 = rand.Next(deckBlocks.Count);
                p2 = rand.Next(deckBlocks.Count);
                tempBlock = deckBlocks[p1];
                deckBlocks[p1] = deckBlocks[p2];
                deckBlocks[p2] = tempBlock;
            }
        }

        /// <summary>
        /// Pop a new block from the deck and start it moving
        /// </summary>
        public void StartNewBlock()
        {
            controller.allowHoldDown = false;
            // In trial mode play stops once level 3 is reached, so only levels 1 and 2 are
            // playable. This matches the text on the buy screen.
            if (Guide.IsTrialMode && level >= 3)
            {
                state = gameState.trialOver;
            }
            else
            {
                // Takes the top card, which DrawDeck was showing as the next card.
                movingBlock = deckBlocks[0];
                deckBlocks.RemoveAt(0);
                // The code treats a decreasing Y as falling, and the card lands at Y 0. X 2 is the
                // middle column. Y 7.9 floors to 7, one above the top row, so UpdateNormal's first
                // row crossing tests row 6.
                movingBlock.velocity = new Vector2(0, fallRate);
                movingBlock.position = new Vector2(2, 7.9f);
                state = gameState.normal;

                // Evaluate when there are 4 cards in a row on the board. Start trying to hint at a good hand.
                int fullRow = -1;
                // Scans upward from the bottom and stops at the first row holding exactly four
                // cards. The gap can be in any column, not only the one the card will fall down.
                for (int i = 0; fullRow < 0 && i < NUM_ROWS; i++)
                {
                    int blockCount = 0;
                    for (int j = 0; j < 5; j++)
                    {
                        if (staticBlocks[j, i] != null)
                        {
                            blockCount++;
                        }
                    }
                    if (blockCount == 4)
                    {
                        fullRow = i;
                    }
                }
                if (fullRow >= 0)
                {
                    // Only that lowest four-card row gets a hint, and the hint judges the hand as
                    // if the new card filled its gap.
                    Evaluate4Cards(fullRow);
                }
            }
        }

        /// <summary>
        /// Get a new deck, reset variables, pop the first block
        /// </summary>
        public void StartNewGame()
        {
            // Must run first, because StartNewBlock at the end pops the top card of this deck.
            ShuffleDeck();

            // Clears the board before StartNewBlock scans it for four-card rows.
            initStaticBlocks();
            movingBlock = null;
            // A fresh game has no paused game waiting, so the menu's first item returns to New
            // Game.
            gameInProgress = false;
            // These values match what level 1 expects. LevelUp sets them from level 2 onward.
            fallRate = -.005f;
            score = 0;
            chips.SetValue(0);
            level = 1;
            rowsUntilLevelUp = ROWS_PER_LEVEL;
            minimumHand = 2;

            if (MediaPlayer.State != MediaState.Playing)
            {
                MediaPlayer.Play(myMusic);
            }

            controller.GetSignIn();

            // Starts the first card and sets the state to normal.
            StartNewBlock();
        }

        /// <summary>
        /// Check input and adjust menu selection
        /// </summary>
        public void UpdateMenu()
        {
            // A selection of 5 (unlock) is left over from trial mode when the game is no longer in
            // trial. It is moved back to 0 so it does not point past the last item.
            numMenuItems = 5;
            if (Guide.IsTrialMode)
            {
                numMenuItems = 6;
            }
            else if (menuItemSelected >= 5)
            {
                menuItemSelected = 0;
            }

            if (controller.start || controller.A)
            {
                switch (menuItemSelected)
                {
                    case 0:
                        // Resumes the paused game by restoring the saved state. Otherwise starts a
                        // new game.
                        if (gameInProgress) // Resume game
                        {
                            state = previousState;
                            gameInProgress = false;
                        }
                        else // New Game
                        {
                            StartNewGame();
                        }
                        break;
                    case 1: // Instructions
                        state = gameState.instructions;
                        break;
                    case 2: // Credits
                        state = gameState.credits;
                        break;
                    // Music volume is changed with left and right, not by confirming.
                    case 3: // music volume. nothing
                        break;
                    // Opens the confirmation box. UpdateConfirmationExit decides whether this
                    // quits the paused game or exits the program.
                    case 4:
                        state = gameState.confirmationExit;
                        break;
                    // Only reachable in trial mode, where numMenuItems allows index 5.
                    case 5:
                        BuyGame();
                        break;
                }
            }
            else
            {
                if (controller.up)
                {
                    soundList["tick"].Play();
                    menuItemSelected--;
                    // Wraps around, so moving up from the first item selects the last one. The
                    // down branch wraps the other way.
                    if (menuItemSelected < 0)
                        menuItemSelected = numMenuItems - 1;
                }
                else if (controller.down)
                {
                    soundList["tick"].Play();
                    menuItemSelected++;
                    if (menuItemSelected > (numMenuItems - 1))
                        menuItemSelected = 0;
                }
                else if (controller.left)
                {
                    // Left and right only act on the volume row.
                    if (menuItemSelected == 3)
                    {
                        musicVolume -= 10;
                        if (musicVolume < 0)
                            musicVolume = 0;
                        MediaPlayer.Volume = musicVolume / 100f;
                    }
                }
                else if (controller.right)
                {
                    if (menuItemSelected == 3)
                    {
                        musicVolume += 10;
                        if (musicVolume > 100)
                            musicVolume = 100;
                        MediaPlayer.Volume = musicVolume / 100f;
                    }
                }
                else if (controller.back && gameInProgress == true)
                {
                    // Back also resumes, but only when a paused game is waiting.
                    state = previousState;
                    gameInProgress = false;
                }
            }
        }

        public void BuyGame()
        {
            if (Guide.IsTrialMode)
            {
                // Uses the pad that pressed Start on the splash screen.
                SignedInGamer gamer = Gamer.SignedInGamers[controller.player];
                // With no signed-in gamer on that pad, or one without purchase rights, the buy
                // error screen is shown instead of the marketplace.
                if (gamer != null && gamer.Privileges.AllowPurchaseContent)
                {
                    // Avoids opening the marketplace while the Guide is already on screen.
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowMarketplace(controller.player);
                    }
                }
                else
                {
                    state = gameState.buyError;
                }
            }
        }

        /// <summary>
        /// Handle movement adjustments. Deal with blocks reaching the bottom of the screen and blocks colliding with a block in a column.
        /// </summary>
        public void UpdateNormal(GameTime gameTime)
        {
            // A disconnected pad, an open Guide, Start or Back pauses play. The current state is
            // saved and the menu shows Resume.
            if (!controller.connected || Guide.IsVisible || controller.start || controller.back)
            {
                previousState = state;
                state = gameState.menuScreen;
                gameInProgress = true;
            }
            else if (movingBlock != null)
            {
                // X only ever changes by whole steps, so truncating gives the column. The row is
                // sampled before and after Update to detect when the card crosses a row boundary.
                int block_x = (int)movingBlock.position.X;
                int current_y = (int)Math.Floor(movingBlock.position.Y);
                movingBlock.Update(gameTime);

                // First, update all the static blocks
                int new_y = (int)Math.Floor(movingBlock.position.Y);
                // Advances every landed card as well, in addition to the falling one.
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < NUM_ROWS; j++)
                    {
                        if (staticBlocks[i, j] != null)
                        {
                            staticBlocks[i, j].Update(gameTime);
                        }
                    }
                }

                // If it's at the bottom of the screen
                if (movingBlock.position.Y <= 0)
                {
                    // The card reached the floor, so it snaps to row 0 of its column. EvaluateRow
                    // then scores the row or starts the next card.
                    staticBlocks[block_x, 0] = movingBlock;
                    staticBlocks[block_x, 0].position.Y = 0;
                    movingBlock = null;
                    staticBlocks[block_x, 0].frozen = true;
                    EvaluateRow(0);
                }
                // If it has just hit a block in the current column
                else
                {
                    // If the floor of y has decreased by one, one of two things happen:
                    // 1. either this block has passed into the next row and nothing needs to change
                    // .. or 2. this block belongs in the next row and all variables need to be changed
                    if (current_y - new_y == 1)
                    {
                        // The card has just crossed from row current_y into new_y, and the cell
                        // below it is taken, so it rests in current_y. For example, at Y 3.02
                        // falling to 2.98 with row 2 filled, it lands in row 3.
                        if (staticBlocks[block_x, new_y] != null)
                        {
                            // current_y of 7 means the card is still above the board when row 6 of
                            // its column is already filled. A card spawned at 7.9 over a full
                            // column ends the game this way.
                            if (current_y >= NUM_ROWS)// <- Separate IF statement to shorten line length
                            {
                                // Stops and freezes the card above the board so the final frame
                                // shows it. The score is then saved under the player's name.
                                movingBlock.velocity.Y = 0;
                                movingBlock.position.Y = current_y;
                                movingBlock.frozen = true;
                                state = gameState.gameOver;
                                soundList["sigh"].Play();
                                controller.GetPlayerName();
                                highScore.Save(controller.playerName, score);
                            }
                            else
                            {
                                // Lands the card in the grid at the whole row it occupied.
                                // EvaluateRow then continues play.
                                staticBlocks[block_x, current_y] = movingBlock;
                                staticBlocks[block_x, current_y].position.Y = current_y;
                                staticBlocks[block_x, current_y].frozen = true;
                                movingBlock = null;
                                EvaluateRow(current_y);
                            }
                        }
                    }
                    else // Otherwise, allow it to move left or right or down
                    {
                        // A drops the card at the fast speed of -.3.
                        if (controller.A)
                        {
                            movingBlock.velocity.Y = -.3f;
                        }

                        // Once dropping at -.3, the card keeps that speed. Holding down or the
                        // level fall rate only sets the speed while it is slower than a drop.
                        if (movingBlock.velocity.Y > -.3f)
                        {
                            if (controller.holdingDown)
                            {
                                movingBlock.velocity.Y = -.15f;
                            }
                            else
                            {
                                movingBlock.velocity.Y = fallRate;
                            }
                        }
                        if (controller.left)
                        {
                            if (block_x > 0)
                            {
                                // Above the board, when new_y is 7 or more, the card may move
                                // sideways freely. The short circuit also keeps the index inside
                                // the grid. Inside the board a move is blocked by a card in the
                                // neighbouring cell of the same row.
                                if (new_y >= NUM_ROWS || staticBlocks[block_x - 1, new_y] == null)
                                {
                                    movingBlock.position.X--;
                                }
                            }
                        }
                        else if (controller.right)
                        {
                            if (block_x < 4)
                            {
                                // Mirrors the left move for the right-hand neighbour.
                                if (new_y >= NUM_ROWS || staticBlocks[block_x + 1, new_y] == null)
                                {
                                    movingBlock.position.X++;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void UpdateBuyScreen()
        {
            // Once the game is no longer in trial, this screen just returns to the menu. In trial,
            // B or Back goes to the game over screen and X opens the purchase flow.
            if (Guide.IsTrialMode)
            {
                if (controller.back || controller.B)
                {
                    state = gameState.gameOver;
                }
                else if (controller.X)
                {
                    BuyGame();
                }
            }
            else
            {
                state = gameState.menuScreen;
            }
        }

        /// <summary>
        /// Check input and adjust game over selection
        /// </summary>
        public void UpdateGameOver()
        {
            // In trial mode, B or Back returns to the menu and X opens the purchase flow.
            // Otherwise Start, Back or B returns to the menu.
            if (Guide.IsTrialMode)
            {
                if (controller.back || controller.B)
                {
                    state = gameState.menuScreen;
                }
                else if (controller.X)
                {
                    BuyGame();
                }
            }
            else
            {

                if (controller.start || controller.back || controller.B)
                {
                    state = gameState.menuScreen;
                }
            }
        }

        /// <summary>
        /// Basic bubble sort
        /// </summary>
        public void bubbleSort(BlockObject[] hand)
        {
            // Sorts five cards in place into ascending order by value. After pass i, position i
            // holds the smallest value left in positions i to 4. For example, 9,3,7,3,5 has 3 at
            // position 0 after the first pass. All five entries must be non-null.
            for (int i = 0; i < 4; i++)
            {
                for (int j = i; j < 5; j++)
                {
                    if (hand[i].value > hand[j].value)
                    {
                        BlockObject tempBlock = hand[j];
                        hand[j] = hand[i];
                        hand[i] = tempBlock;
                    }
                }
            }
        }

        /// <summary>
        /// Compare each card in the row to verify that the players hand 
        /// is better than what the dealer has to Deal.
        /// </summary>
        public int EvaluatePokerHand(int row)
        {
            // Returns the points for a full row: 2000 for a royal flush, 250 for a straight flush,
            // 125 for four of a kind, 40 for a full house, 25 for a flush, 20 for a straight, 15
            // for three of a kind, 10 for two pair, 5 for a pair at or above minimumHand, and 0
            // otherwise. Except for a pair below minimumHand, it also records the hand in
            // rowTotals[row].
            int i;
            bool flush = false;
            bool straight = false;
            // Copies the row into a separate array, so sorting does not reorder staticBlocks.
            // EvaluateRow calls this only when all five cells are filled.
            BlockObject[] hand = new BlockObject[5];
            for (i = 0; i < 5; i++)
            {
                hand[i] = staticBlocks[i, row];
            }
            // Cards are now in ascending value order, with aces as 14. The pattern tests below
            // rely on that order.
            bubbleSort(hand);
            // Each card in the deck is unique, so a flush or a straight cannot also hold a pair.
            // That is why testing them first cannot hide four of a kind or a full house.
            if (hand[0].suit == hand[1].suit && hand[0].suit == hand[2].suit && hand[0].suit == hand[3].suit && hand[0].suit == hand[4].suit)
            {
                flush = true;
            }
            // A run of five consecutive values, for example 6,7,8,9,10.
            if (hand[0].value + 1 == hand[1].value && hand[1].value + 1 == hand[2].value && hand[2].value + 1 == hand[3].value && hand[3].value + 1 == hand[4].value)
            {
                straight = true;
            }
            else if (hand[0].value == 2 && hand[1].value == 3 && hand[2].value == 4 && hand[3].value == 5 && hand[4].value == 14)
            {
                // The ace sorts last as 14, so an ace-low run appears as 2,3,4,5,14.
                straight = true;
            }
            if (straight && flush)
            {
                // A straight flush starting at 10 runs 10 to 14. An ace-low straight flush starts
                // at 2 and scores as a plain straight flush.
                if (hand[0].value == 10)
                {
                    soundList["royal-flush"].Play();
                    rowTotals[row] = "Royal Flush";
                    return 2000;
                }
                else
                {
                    soundList["straight-flush"].Play();
                    rowTotals[row] = "Straight Flush";
                    return 250;
                }
            }
            else if (flush)
            {
                soundList["flush"].Play();
                rowTotals[row] = "Flush";
                return 25;
            }
            else if (straight)
            {
                soundList["straight"].Play();
                rowTotals[row] = "Straight";
                return 20;
            }
            else if (hand[1].value == hand[2].value && hand[2].value == hand[3].value)
            {
                // In sorted order, four of a kind has the middle three cards equal plus one end
                // card. For example, 5,5,5,5,9 matches on hand[0]. A hand with only the middle
                // three equal falls through and is caught as three of a kind below.
                if (hand[0].value == hand[1].value || hand[3].value == hand[4].value)
                {
                    soundList["4-of-a-kind"].Play();
                    rowTotals[row] = "4-of-a-kind";
                    return 125;
                }
            }
            // The two sorted shapes of a full house are three low with two high, such as
            // 4,4,4,9,9, or two low with three high.
            if ((hand[0].value == hand[1].value && hand[1].value == hand[2].value && hand[3].value == hand[4].value) ||
                (hand[0].value == hand[1].value && hand[2].value == hand[3].value && hand[3].value == hand[4].value))
            {
                soundList["full-house"].Play();
                rowTotals[row] = "Full House";
                return 40;
            }
            // Three equal cards in sorted order must sit at positions 0 to 2, 1 to 3, or 2 to 4.
            if ((hand[0].value == hand[1].value && hand[1].value == hand[2].value) ||
                (hand[1].value == hand[2].value && hand[2].value == hand[3].value) ||
                (hand[2].value == hand[3].value && hand[3].value == hand[4].value))
            {
                soundList["3-of-a-kind"].Play();
                rowTotals[row] = "3-of-a-kind";
                return 15;
            }
            // The three sorted shapes of two pair, with the odd card last, in the middle or first.
            // Full houses and trips have already returned.
            if ((hand[0].value == hand[1].value && hand[2].value == hand[3].value) ||
                (hand[0].value == hand[1].value && hand[3].value == hand[4].value) ||
                (hand[1].value == hand[2].value && hand[3].value == hand[4].value))
            {
                soundList["2-pair"].Play();
                rowTotals[row] = "2 Pair";
                return 10;
            }
            // One pair ... depends on the current level
            if (minimumHand <= 14)
            {
                // Each block looks for a pair of one rank, from aces down to twos, and is skipped
                // when that rank is below minimumHand. For example, with minimumHand 10 a pair of
                // 9s skips every block and reaches the pair-too-low case.
                if ((hand[0].value == hand[1].value && hand[0].value == 14) ||
                    (hand[1].value == hand[2].value && hand[1].value == 14) ||
                    (hand[2].value == hand[3].value && hand[2].value == 14) ||
                    (hand[3].value == hand[4].value && hand[3].value == 14))
                {
                    soundList["Aces"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 13)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 13) ||
                    (hand[1].value == hand[2].value && hand[1].value == 13) ||
                    (hand[2].value == hand[3].value && hand[2].value == 13) ||
                    (hand[3].value == hand[4].value && hand[3].value == 13))
                {
                    soundList["Kings"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 12)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 12) ||
                    (hand[1].value == hand[2].value && hand[1].value == 12) ||
                    (hand[2].value == hand[3].value && hand[2].value == 12) ||
                    (hand[3].value == hand[4].value && hand[3].value == 12))
                {
                    soundList["Queens"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 11)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 11) ||
                    (hand[1].value == hand[2].value && hand[1].value == 11) ||
                    (hand[2].value == hand[3].value && hand[2].value == 11) ||
                    (hand[3].value == hand[4].value && hand[3].value == 11))
                {
                    soundList["Jacks"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 10)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 10) ||
                    (hand[1].value == hand[2].value && hand[1].value == 10) ||
                    (hand[2].value == hand[3].value && hand[2].value == 10) ||
                    (hand[3].value == hand[4].value && hand[3].value == 10))
                {
                    soundList["Tens"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 9)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 9) ||
                    (hand[1].value == hand[2].value && hand[1].value == 9) ||
                    (hand[2].value == hand[3].value && hand[2].value == 9) ||
                    (hand[3].value == hand[4].value && hand[3].value == 9))
                {
                    soundList["Nines"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 8)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 8) ||
                    (hand[1].value == hand[2].value && hand[1].value == 8) ||
                    (hand[2].value == hand[3].value && hand[2].value == 8) ||
                    (hand[3].value == hand[4].value && hand[3].value == 8))
                {
                    soundList["Eights"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 7)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 7) ||
                    (hand[1].value == hand[2].value && hand[1].value == 7) ||
                    (hand[2].value == hand[3].value && hand[2].value == 7) ||
                    (hand[3].value == hand[4].value && hand[3].value == 7))
                {
                    soundList["Sevens"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 6)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 6) ||
                    (hand[1].value == hand[2].value && hand[1].value == 6) ||
                    (hand[2].value == hand[3].value && hand[2].value == 6) ||
                    (hand[3].value == hand[4].value && hand[3].value == 6))
                {
                    soundList["Sixes"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 5)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 5) ||
                    (hand[1].value == hand[2].value && hand[1].value == 5) ||
                    (hand[2].value == hand[3].value && hand[2].value == 5) ||
                    (hand[3].value == hand[4].value && hand[3].value == 5))
                {
                    soundList["Fives"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 4)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 4) ||
                    (hand[1].value == hand[2].value && hand[1].value == 4) ||
                    (hand[2].value == hand[3].value && hand[2].value == 4) ||
                    (hand[3].value == hand[4].value && hand[3].value == 4))
                {
                    soundList["Fours"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 3)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 3) ||
                    (hand[1].value == hand[2].value && hand[1].value == 3) ||
                    (hand[2].value == hand[3].value && hand[2].value == 3) ||
                    (hand[3].value == hand[4].value && hand[3].value == 3))
                {
                    soundList["Threes"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            if (minimumHand <= 2)
            {
                if ((hand[0].value == hand[1].value && hand[0].value == 2) ||
                    (hand[1].value == hand[2].value && hand[1].value == 2) ||
                    (hand[2].value == hand[3].value && hand[2].value == 2) ||
                    (hand[3].value == hand[4].value && hand[3].value == 2))
                {
                    soundList["Twos"].Play();
                    rowTotals[row] = "Pair";
                    return 5;
                }
            }
            // A pair exists but no rank block accepted it, so the hand scores 0. EvaluateRow then
            // freezes the row.
            if (hand[0].value == hand[1].value || hand[1].value == hand[2].value || hand[2].value == hand[3].value || hand[3].value == hand[4].value)
            {
                soundList["pair-too-low"].Play();
                return 0;
            }

            // No pair at all. The total is cleared so no burst is drawn, and the zero score
            // freezes the row.
            soundList["nothing"].Play();
            rowTotals[row] = "";
            return 0;
        }

        /// <summary>
        /// Shift down all the rows with index greater than inRow
        /// </summary>
        public void ShiftRowsDown(int inRow)
        {
            // Sends the row's cards back into the deck at random positions from 2 onward. This
            // leaves the first two cards, which DrawDeck shows, unchanged.
            for (int j = 0; j < 5; j++)
            {
                if (staticBlocks[j, inRow] != null)
                {
                    int newIndex = rand.Next(deckBlocks.Count - 2) + 2;
                    // Each card is reset before it goes back into the deck, so a flipped card from
                    // a frozen row is not reused as it is.
                    staticBlocks[j, inRow].Reset();
                    deckBlocks.Insert(newIndex, staticBlocks[j, inRow]);
                    staticBlocks[j, inRow] = null;
                }
            }
            // Moves each row above the removed one down by one, together with its timer, frozen
            // flag and total. For example, removing row 2 moves row 3 into row 2 and row 6 into
            // row 5.
            for (int i = inRow; i < NUM_ROWS - 1; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    staticBlocks[j, i] = staticBlocks[j, i + 1];
                    if (staticBlocks[j, i] != null)
                    {
                        // The on-screen position is rewritten to match the new cell, so landed
                        // cards jump down one row.
                        staticBlocks[j, i].position.X = j;
                        staticBlocks[j, i].position.Y = i;
                    }
                }
                rowTimers[i] = rowTimers[i + 1];
                frozenRows[i] = frozenRows[i + 1];
                rowTotals[i] = rowTotals[i + 1];
            }
            // The top row now duplicates row 5, so it is emptied and its state reset.
            for (int j = 0; j < 5; j++)
            {
                staticBlocks[j, NUM_ROWS - 1] = null;
            }
            rowTimers[NUM_ROWS - 1] = 0;
            frozenRows[NUM_ROWS - 1] = false;
            rowTotals[NUM_ROWS - 1] = "";
            soundList["pop"].Play();
        }

        /// <summary>
        /// Remove any row on the screen, but inFront of the player
        /// </summary>
        public void RemoveAdditionalRow(int numToRemove)
        {
            // Schedules up to numToRemove frozen rows for removal, counting from the bottom. j
            // counts only the rows newly scheduled.
            for (int i = 0, j = 0; i < NUM_ROWS && j < numToRemove; i++)
            {
                // Rows that already have a pending timer are skipped, so they are neither
                // restarted nor counted twice.
                if (frozenRows[i] && rowTimers[i] == 0)  // while we're at it, remove a space below to help build up for the next
                {
                    // UpdateDramaticPause counts this down only during normal play. The rows
                    // therefore disappear after the level-up screen is dismissed.
                    rowTimers[i] = 750;
                    j++;
                }
            }
        }

        /// <summary>
        /// Reset values for levelUp and remove some blocks for levelUp
        /// </summary>
        public void LevelUp()
        {
            rowsUntilLevelUp = ROWS_PER_LEVEL;
            level++;
            soundList["Clapping"].Play();
            // Passing NUM_ROWS schedules every frozen row on the board.
            RemoveAdditionalRow(NUM_ROWS);
            // No new card is started here. UpdateLevelUp starts one once the player dismisses the
            // level-up screen.
            state = gameState.levelUp;

            // minimumHand rises every two levels while fallRate alternates between -.01 and -.015.
            // For example, levels 4 and 5 need eights or better, and level 5 falls faster than
            // level 4.
            switch (level)
            {
                case 2:
                    minimumHand = 2;
                    fallRate = -.01f;
                    break;
                case 3:
                    minimumHand = 2;
                    fallRate = -.015f;
                    break;
                case 4:
                    minimumHand = 8;
                    fallRate = -.01f;
                    break;
                case 5:
                    minimumHand = 8;
                    fallRate = -.015f;
                    break;
                case 6:
                    minimumHand = 10;
                    fallRate = -.01f;
                    break;
                case 7:
                    minimumHand = 10;
                    fallRate = -.015f;
                    break;
                case 8:
                    minimumHand = 11;
                    fallRate = -.01f;
                    break;
                case 9:
                    minimumHand = 11;
                    fallRate = -.015f;
                    break;
                case 10:
                    minimumHand = 12;
                    fallRate = -.01f;
                    break;
                case 11:
                    minimumHand = 12;
                    fallRate = -.015f;
                    break;
                case 12:
                    minimumHand = 13;
                    fallRate = -.01f;
                    break;
                case 13:
                    minimumHand = 13;
                    fallRate = -.015f;
                    break;
                case 14:
                    minimumHand = 14;
                    fallRate = -.01f;
                    break;
                case 15:
                    minimumHand = 14;
                    fallRate = -.015f;
                    break;
                case 16:
                    // From level 16 on, no single pair scores. The fall rate first drops back to
                    // the slowest value and then climbs again.
                    minimumHand = 15;
                    fallRate = -.005f;
                    break;
                case 17:
                case 18:
                    minimumHand = 15;
                    fallRate = -.01f;
                    break;
                case 19:
                case 20:
                    minimumHand = 15;
                    fallRate = -.015f;
                    break;
                default:
                    // Level 21 and above use the fastest fall rate. EvaluateForTip also stops
                    // hinting three of a kind from level 21.
                    minimumHand = 15;
                    fallRate = -.02f;
                    break;
            }
        }

        /// <summary>
        /// Return a string indicating the best possible 5 card poker hand.
        /// display the appropriate burst and bubble, and play a voice over
        /// </summary>
        public string EvaluateForTip(BlockObject[] hand, BlockObject lastCard)
        {
            // Expects the five cards already sorted, with lastCard being the falling card placed
            // in the row's gap. Returns the hint text, or an empty string for no hint.
            bool flush = false;
            bool straight = false;
            string retString = "";
            // A flush or straight always depends on all five cards, so these hints do not check
            // which card is the falling one.
            if (hand[0].suit == hand[1].suit && hand[0].suit == hand[2].suit && hand[0].suit == hand[3].suit && hand[0].suit == hand[4].suit)
            {
                flush = true;
            }
            if (hand[0].value + 1 == hand[1].value && hand[1].value + 1 == hand[2].value && hand[2].value + 1 == hand[3].value && hand[3].value + 1 == hand[4].value)
            {
                straight = true;
            }
            else if (hand[0].value == 2 && hand[1].value == 3 && hand[2].value == 4 && hand[3].value == 5 && hand[4].value == 14)
            {
                straight = true;
            }
            if (straight && flush)
            {
                if (hand[0].value == 10)
                {
                    soundList["GoForRoyalFlush"].Play();
                    retString = " Royal Flush";
                }
                else
                {
                    soundList["GoForStraightFlush"].Play();
                    retString = "Straight Flush";
                }
            }
            else if (flush)
            {
                soundList["GoForFlush"].Play();
                retString = "     Flush";
            }
            else if (straight)
            {
                soundList["GoForStraight"].Play();
                retString = "   Straight";
            }
            else
            {
                if (hand[1].value == hand[2].value && hand[2].value == hand[3].value)
                {
                    if (hand[0].value == hand[1].value || hand[3].value == hand[4].value)
                    {
                        // In sorted order, hand[2] is always part of any trips or quads. Comparing
                        // it with lastCard therefore tells whether the falling card completes the
                        // set. For example, 6,6,6,6,K with K falling gives no four-of-a-kind hint.
                        if (hand[2].value == lastCard.value)
                        {
                            soundList["GoFor4ofakind"].Play();
                            retString = "  4 of a kind";
                            return retString;
                        }
                    }
                }
                // A full house is hinted whichever card is falling.
                if ((hand[0].value == hand[1].value && hand[1].value == hand[2].value && hand[3].value == hand[4].value) ||
                    (hand[0].value == hand[1].value && hand[2].value == hand[3].value && hand[3].value == hand[4].value))
                {
                    soundList["GoForFullHouse"].Play();
                    retString = "  Full House";
                }
                else
                {
                    // Below level 21, three of a kind is hinted only when the falling card belongs
                    // to the trips, using the same hand[2] test.
                    if (level < 21)
                    {
                        if ((hand[0].value == hand[1].value && hand[1].value == hand[2].value) ||
                            (hand[1].value == hand[2].value && hand[2].value == hand[3].value) ||
                            (hand[2].value == hand[3].value && hand[3].value == hand[4].value))
                        {
                            if (hand[2].value == lastCard.value)
                            {
                                soundList["GoFor3ofakind"].Play();
                                retString = "  3 of a kind";
                                return retString;
                            }
                        }
                    }
                    // Shouldn't try to force a 2 pair when already at a higher level
                    if (level < 6)
                    {
                        // In each two-pair shape, the unpaired card must differ in value from the
                        // falling card, so the falling card completes one of the pairs. For
                        // example, 4,4,9,9,Q with Q falling gives no hint.
                        if ((hand[0].value == hand[1].value && hand[2].value == hand[3].value && hand[4].value != lastCard.value) ||
                            (hand[0].value == hand[1].value && hand[3].value == hand[4].value && hand[2].value != lastCard.value) ||
                            (hand[1].value == hand[2].value && hand[3].value == hand[4].value && hand[0].value != lastCard.value))
                        {
                            soundList["GoFor2pair"].Play();
                            retString = "     2 Pair";
                        }
                    }
                }
            }
            // Single pairs are never hinted, so an empty string is returned for them as well.
            return retString;
        }

        /// <summary>
        /// Determine which card HAS to be the go to complete the row and evaluate a 
        /// good hand to try and get
        /// </summary>
        public void Evaluate4Cards(int inRow)
        {
            // Called only for a row with exactly four cards, so the loop always finds the one
            // empty index.
            int j;
            int missingIndex = -1;
            BlockObject[] hand = new BlockObject[5];
            for (j = 0; j < 5; j++)
            {
                hand[j] = staticBlocks[j, inRow];
                if (staticBlocks[j, inRow] == null)
                {
                    missingIndex = j;
                }
            }
            // Fills the gap with the falling card in a separate array. staticBlocks stays
            // unchanged.
            hand[missingIndex] = movingBlock;
            BlockObject lastCard = movingBlock;

            // Sorting here is required because EvaluateForTip's patterns assume ascending order.
            bubbleSort(hand);
            string hintString = EvaluateForTip(hand, lastCard);
            // The bubble and the controller rumble appear only when a hint was found.
            if (hintString != "")
            {
                hintBubble.NewTip(hintString);
                controller.StartRumble();
            }
        }

        /// <summary>
        /// Evaluate a given row and act accordingly
        /// </summary>
        public void EvaluateRow(int inRow)
        {
            int i;
            int numBlocks = 0;
            // Any hint from the previous card is cleared once a card lands.
            hintBubble.Clear();
            for (i = 0; i < 5; i++)
            {
                if (staticBlocks[i, inRow] != null)
                    numBlocks++;
            }
            if (numBlocks == 5)
            {
                int handScore = EvaluatePokerHand(inRow);
                if (handScore == 0)
                {
                    // A zero-scoring full row stays in place with its cards flipped, blocking
                    // space until a level up removes it.
                    frozenRows[inRow] = true;
                    for (i = 0; i < 5; i++)
                    {
                        staticBlocks[i, inRow].flipOver();
                    }
                    StartNewBlock();
                }
                else
                {
                    // Wait to allow the player to read how he did on the hand
                    if (staticBlocks[2, NUM_ROWS - 1] != null) // At the milestone of the board filling up, shift rows down immediately
                    {
                        ShiftRowsDown(inRow);
                    }
                    else
                    {
                        // Otherwise the row stays for 2000 ms with its burst showing, and
                        // UpdateDramaticPause removes it when the timer runs out.
                        rowTimers[inRow] = 2000;
                    }
                    score += handScore;
                    chips.SetValue(score);
                    // Only rows with a scoring hand count toward the next level.
                    rowsUntilLevelUp--;
                    if (rowsUntilLevelUp == 0)
                    {
                        LevelUp();
                    }
                    else // Don't start a new block on the levelup so that the player can read their score and will have a baseline for new pieces
                    {
                        StartNewBlock();
                    }
                }
            }
            else
            {
                // An incomplete row only plays a tick before the next card starts.
                soundList["tick"].Play();
                StartNewBlock();
            }
        }

        /// <summary>
        /// Handle all the timers for bursts and shifts
        /// </summary>
        public void UpdateDramaticPause(GameTime gameTime)
        {
            for (int i = 0; i < NUM_ROWS; i++)
            {
                if (rowTimers[i] > 0)
                {
                    // Milliseconds is the millisecond part of this frame's elapsed time. A timer
                    // that reaches zero or below removes its row.
                    rowTimers[i] = rowTimers[i] - gameTime.ElapsedGameTime.Milliseconds;
                    if (rowTimers[i] <= 0)
                        ShiftRowsDown(i);
                }
            }
            // The hint bubble is advanced here, so it only updates during normal play.
            hintBubble.Update(gameTime);
        }

        public void UpdateInstructionsCredits()
        {
            // Instructions and credits share this handler. B or Back returns to the menu.
            if (controller.back || controller.B)
            {
                state = gameState.menuScreen;
            }
        }

        public void UpdateLevelUp()
        {
            if (controller.A || controller.start)
            {
                state = gameState.normal; // Go back to normal game
                // StartNewBlock can replace the normal state with trialOver, so in trial mode the
                // level 3 screen leads to the buy screen.
                StartNewBlock();
            }
        }

        public void UpdateConfirmationExit()
        {
            if (controller.A)
            {
                // Confirming while a game is paused saves its score and abandons it, then returns
                // to a menu showing New Game.
                if (gameInProgress)
                {
                    previousState = gameState.menuScreen;
                    gameInProgress = false;
                    menuItemSelected = 0;
                    controller.GetPlayerName();
                    highScore.Save(controller.playerName, score);
                    state = gameState.menuScreen;
                }
                else
                {
                    // With no paused game, confirming exits the program.
                    Exit();
                }
            }
            else if (controller.B)
            {
                state = gameState.menuScreen;
            }
        }

        public void UpdateSplashScreen()
        {
            // Polls all four pads. The first one found holding Start becomes the game's controller
            // and loads the high scores.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                {
                    controller = new Controller(i);
                    highScore.Load();
                    state = gameState.menuScreen;
                    return;
                }
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // controller is still null on the splash screen.
            if (state != gameState.splashScreen)
            {
                controller.Update(gameTime);
            }

            // While the Guide is open outside play, all state handling waits. In normal play,
            // UpdateNormal handles an open Guide by pausing to the menu.
            if (state != gameState.normal && Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            switch (state)
            {
                case gameState.splashScreen:
                    UpdateSplashScreen();
                    break;
                case gameState.menuScreen:
                    UpdateMenu();
                    break;
                case gameState.instructions:
                case gameState.credits:
                    UpdateInstructionsCredits();
                    break;
                case gameState.levelUp:
                    UpdateLevelUp();
                    break;
                case gameState.normal:
                    // The card is moved first, and then the row removal timers and the hint bubble
                    // are advanced.
                    UpdateNormal(gameTime);
                    UpdateDramaticPause(gameTime);
                    break;
                case gameState.gameOver:
                    UpdateGameOver();
                    break;
                case gameState.confirmationExit:
                    UpdateConfirmationExit();
                    break;
                case gameState.trialOver:
                    UpdateBuyScreen();
                    break;
                case gameState.buyError:
                    // B or Back leaves the buy error screen, and no paused game is kept.
                    if (controller.B || controller.back)
                    {
                        state = gameState.menuScreen;
                        gameInProgress = false;
                    }
                    break;
                default:
                    break;
            }

            base.Update(gameTime);
        }

        public void DrawPulsingText(string inString, int x, int y, GameTime gameTime, bool pulse)
        {
            // Unselected items are drawn plainly. In confirmationExit the menu is drawn beneath
            // the box, so nothing pulses there either.
            if (!pulse || state == gameState.confirmationExit)
            {
                spriteBatch.DrawString(bigFont, inString, new Vector2(x, y), Color.White);
                return;
            }
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            // sin + 1 ranges from 0 to 2, so the scale ranges from 1.0 to 1.1. At 6 radians per
            // second one pulse lasts about 1.05 seconds.
            float sin = (float)Math.Sin(seconds * 6) + 1.0f;
            float scale = 1 + sin * 0.05f;
            spriteBatch.DrawString(bigFont, inString, new Vector2(x, y), Color.Yellow, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public void Draw3dText(string inString, int x, int y, Color textColor, bool big)
        {
            // The shadow starts 10 pixels right of and below the target point.
            Vector2 pos = new Vector2(x + 10, y + 10);
            int i;
            SpriteFont curFont;
            if (big)
                curFont = bigFont;
            else
                curFont = smallFont;
            // Transparent black with alpha 20. Ten overlapping copies build up a darker trail.
            Color bg = new Color();
            bg.A = 20;
            // Each copy steps one pixel up and left. After ten steps pos is back at (x, y), where
            // the coloured text is drawn on top.
            for (i = 0; i < 10; i++)
            {
                spriteBatch.DrawString(curFont, inString, pos, bg);
                pos.X -= 1;
                pos.Y -= 1;
            }
            spriteBatch.DrawString(curFont, inString, pos, textColor);
        }

        /// <summary>
        /// Run through all the static blocks and draw them.
        /// Add in the block that's currently falling.
        /// </summary>
        public void DrawAllBlocks()
        {
            // Rows are drawn from the bottom and each row from right to left. Later draws cover
            // earlier ones, so higher rows and left-hand cards appear on top.
            for (int j = 0; j < NUM_ROWS; j++)
            {
                for (int i = 4; i >= 0; i--)
                {
                    if (staticBlocks[i, j] != null)
                    {
                        // Cards in frozen rows are drawn with the flag set, the same flag DrawDeck
                        // passes for the second preview card.
                        staticBlocks[i, j].Draw(spriteBatch, frozenRows[j]);
                    }
                }
            }
            // The falling card is drawn last, so it is never hidden.
            if (movingBlock != null)
            {
                movingBlock.Draw(spriteBatch, false);
            }
        }

        /// <summary>
        /// Put the first two blocks of the deck up on the menu 
        /// so the player can see what's coming up
        /// </summary>
        public void DrawDeck()
        {
            Draw3dText("Next:", 380, 265, Color.White, false);
            if (deckBlocks.Count > 0)
            {
                // Positions are in board units, so -1.5 places the preview left of column 0.
                // StartNewBlock sets the position again when the card is popped.
                deckBlocks[0].position = new Vector2(-1.5f, 3.3f);
                deckBlocks[0].Draw(spriteBatch, false);
            }
            if (deckBlocks.Count > 1)
            {
                deckBlocks[1].position = new Vector2(-1.5f, 2.2f);
                deckBlocks[1].Draw(spriteBatch, true);
            }
            spriteBatch.Draw(faceDownDeck, new Vector2(388, 473), Color.White);
        }

        /// <summary>
        /// Draw the poker burst over a row when it has been 
        /// evaluated and a hint over any row when it has 
        /// enough pieces and the player might need the hint
        /// </summary>
        public void DrawBurstsAndBubbles()
        {
            for (int i = 0; i < NUM_ROWS; i++)
            {
                if (rowTotals[i] != "")
                {
                    // Row 0 gets its burst at y 550 and row 6 at y 130, moving 70 pixels per row.
                    Vector2 burstPos = new Vector2(493, 620 - (i + 1) * 70);
                    // The stored total must be a key of burstTextures, or the indexer throws.
                    spriteBatch.Draw(burstTextures[rowTotals[i]], burstPos, Color.White);
                }
            }
            hintBubble.Draw(spriteBatch);
        }

        public void DrawMinimumHand(int x, int y)
        {
            // minimumHand 15, set from level 16 on, falls to the default and shows the two pair
            // image.
            switch (minimumHand)
            {
                case 2:
                    spriteBatch.Draw(minHandTexture["2s"], new Vector2(x, y), Color.White);
                    break;
                case 8:
                    spriteBatch.Draw(minHandTexture["8s"], new Vector2(x, y), Color.White);
                    break;
                case 10:
                    spriteBatch.Draw(minHandTexture["10s"], new Vector2(x, y), Color.White);
                    break;
                case 11:
                    spriteBatch.Draw(minHandTexture["Jacks"], new Vector2(x, y), Color.White);
                    break;
                case 12:
                    spriteBatch.Draw(minHandTexture["Queens"], new Vector2(x, y), Color.White);
                    break;
                case 13:
                    spriteBatch.Draw(minHandTexture["Kings"], new Vector2(x, y), Color.White);
                    break;
                case 14:
                    spriteBatch.Draw(minHandTexture["Aces"], new Vector2(x, y), Color.White);
                    break;
                default:
                    spriteBatch.Draw(minHandTexture["2Pair"], new Vector2(x, y), Color.White);
                    break;
            }
        }

        public void DrawFullBoard()
        {
            // Drawn back to front: carpet, table and goal posts, then the cards.
            spriteBatch.Draw(carpetTexture, viewportRect, Color.White);
            spriteBatch.Draw(tableTexture, viewportRect, Color.White);
            spriteBatch.Draw(goalPostTexture, viewportRect, Color.White);
            DrawAllBlocks();
            DrawDeck();
            string scoreString = "Score: " + score.ToString();
            // Scores of 100000 or more switch to the tiny font without the shadow.
            if (score < 100000)
                Draw3dText(scoreString, 210, 560, Color.Yellow, false);
            else
                spriteBatch.DrawString(tinyFont, scoreString, new Vector2(210, 575), Color.Yellow);
            chips.Draw(spriteBatch);
            // The level-up overlay draws its own minimum-hand image at another spot, so these are
            // hidden then.
            if (state != gameState.levelUp)
            {
                Draw3dText("Level: " + level.ToString(), 935, 185, Color.White, true);
                DrawMinimumHand(900, 300);
            }
            DrawBurstsAndBubbles();
        }

        public void DrawMenuScreen(GameTime gameTime)
        {
            spriteBatch.Draw(menuScreenBackground, viewportRect, Color.White);

            string a;
            string b;
            // The first and fifth items change wording when a paused game is waiting.
            if (gameInProgress)
            {
                a = "Resume Game";
                b = "Quit Current Game";
            }
            else
            {
                a = "New Game";
                b = "Exit Game";
            }

            int initialX = 100;
            int initialY = 50;
            int ySpacing = 75;

            // Trial mode uses tighter spacing to fit the sixth item.
            if (Guide.IsTrialMode)
            {
                initialY = 50;
                ySpacing = 55;
            }

            DrawPulsingText(a, initialX, initialY, gameTime, (menuItemSelected == 0));
            DrawPulsingText("Instructions", initialX, initialY + ySpacing, gameTime, (menuItemSelected == 1));
            DrawPulsingText("Credits", initialX, initialY + ySpacing * 2, gameTime, (menuItemSelected == 2));
            string musicString = "Music Volume: " + musicVolume.ToString() + "%";
            DrawPulsingText(musicString, initialX, initialY + ySpacing * 3, gameTime, (menuItemSelected == 3));
            DrawPulsingText(b, initialX, initialY + ySpacing * 4, gameTime, (menuItemSelected == 4));
            // numMenuItems comes from UpdateMenu, so the unlock row is drawn only in trial mode.
            if (numMenuItems == 6)
            {
                DrawPulsingText("Unlock Full Game", initialX, initialY + ySpacing * 5, gameTime, (menuItemSelected == 5));
            }

            if (Guide.IsTrialMode)
            {
                spriteBatch.DrawString(tinyFont, "Not Saved In Trial mode", new Vector2(750, 431), Color.Black);
                spriteBatch.DrawString(tinyFont, "Please Unlock (buy)", new Vector2(750, 500), Color.Black);
                spriteBatch.DrawString(tinyFont, "Full game to save scores", new Vector2(750, 567), Color.Black);
            }
            else
            {
                // Shows the first three entries of the loaded high score table.
                spriteBatch.DrawString(tinyFont, highScore.nameArray[0] + ":  " + highScore.scoreArray[0].ToString(), new Vector2(760, 431), Color.Black);
                spriteBatch.DrawString(tinyFont, highScore.nameArray[1] + ":  " + highScore.scoreArray[1].ToString(), new Vector2(760, 500), Color.Black);
                spriteBatch.DrawString(tinyFont, highScore.nameArray[2] + ":  " + highScore.scoreArray[2].ToString(), new Vector2(760, 567), Color.Black);
            }
        }

        public void DrawInstructions()
        {
            spriteBatch.Draw(tableTexture, viewportRect, Color.White);
            spriteBatch.Draw(instructionsTexture, viewportRect, Color.White);
        }

        public void DrawCredits()
        {
            spriteBatch.Draw(tableTexture, viewportRect, Color.White);
            spriteBatch.Draw(creditsTexture, viewportRect, Color.White);
        }

        public void DrawBuyScreen()
        {
            spriteBatch.Draw(carpetTexture, viewportRect, Color.White);
            spriteBatch.Draw(tableTexture, viewportRect, Color.White);
            Draw3dText("Only the first 2 levels are\navailable in the Trial Game\nFULL GAME offers UNLIMITED levels", 475, 200, Color.White, false);
            spriteBatch.Draw(buttonTextures["X"], new Rectangle(425, 475, 50, 50), Color.White);
            Draw3dText(" to unlock full game", 475, 475, Color.Yellow, false);
            spriteBatch.Draw(buttonTextures["B"], new Rectangle(425, 575, 50, 50), Color.White);
            Draw3dText(" to return to menu", 475, 575, Color.Yellow, false);
        }

        public void DrawConfirmationExit(GameTime gameTime)
        {
            // The menu is drawn first so the box appears over it.
            DrawMenuScreen(gameTime);
            spriteBatch.Draw(confirmationBoxTexture, viewportRect, Color.White);
            if (gameInProgress)
            {
                spriteBatch.DrawString(tinyFont, "Stop current game in progress?", new Vector2(450, 280), Color.White);
                spriteBatch.DrawString(tinyFont, "Press A  to quit", new Vector2(530, 350), Color.White);

            }
            else
            {
                spriteBatch.DrawString(tinyFont, "Exit Poker Stacker 2?", new Vector2(495, 280), Color.White);
                spriteBatch.DrawString(tinyFont, "Press A  to exit", new Vector2(530, 350), Color.White);
            }
            spriteBatch.DrawString(tinyFont, "Press B  to cancel", new Vector2(530, 410), Color.White);
            spriteBatch.Draw(buttonTextures["A"], new Rectangle(598, 348, 50, 50), Color.White);
            spriteBatch.Draw(buttonTextures["B"], new Rectangle(598, 408, 50, 50), Color.White);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears to black before any sprite is drawn.
            graphics.GraphicsDevice.Clear(Color.Black);

            // Deferred sorting draws sprites in call order, so each screen's background must be
            // drawn first.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            switch (state)
            {
                case gameState.splashScreen:
                    spriteBatch.Draw(splashScreenBackground, viewportRect, Color.White);
                    DrawPulsingText("Press Start", 825, 125, gameTime, true);
                    break;
                case gameState.menuScreen:
                    DrawMenuScreen(gameTime);
                    break;
                case gameState.instructions:
                    DrawInstructions();
                    break;
                case gameState.credits:
                    DrawCredits();
                    break;
                case gameState.normal:
                    DrawFullBoard();
                    break;
                case gameState.levelUp:
                    DrawFullBoard();
                    // The level-up overlay goes over the full board and shows the new minimum
                    // hand.
                    spriteBatch.Draw(levelUpTexture, viewportRect, Color.White);
                    DrawMinimumHand(535, 250);
                    break;
                case gameState.gameOver:
                    DrawFullBoard();
                    // The game over image covers the final board, including the card frozen above
                    // it.
                    spriteBatch.Draw(gameOverTexture, viewportRect, Color.White);
                    break;
                case gameState.confirmationExit:
                    DrawConfirmationExit(gameTime);
                    break;
                case gameState.trialOver:
                    DrawBuyScreen();
                    break;
                case gameState.buyError:
                    spriteBatch.Draw(tableTexture, viewportRect, Color.White);
                    Draw3dText("Please sign in with a profile", 385, 310, Color.White, false);
                    Draw3dText("that can make purchases", 410, 385, Color.White, false);
                    spriteBatch.Draw(buttonTextures["B"], new Rectangle(425, 575, 50, 50), Color.White);
                    Draw3dText(" to return to menu", 475, 575, Color.Yellow, false);
                    break;
                default:
                    break;
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
