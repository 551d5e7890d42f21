/*
 * Combines one player's gamepad and the keyboard into per-frame action flags. Update must be
 * called once per frame: it reads fresh states and sets each flag only on the frame a button or
 * key goes from up to down, with a thumbstick crossing ±0.4 counting as a press. It also repeats
 * held directions every 180 ms, keeps a continuous hold-down flag, and finally saves the states
 * for the next frame's edge tests. It also ends rumble started by StartRumble and reads the
 * signed-in gamer name for its player index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PokerStacker2
{
    public class Controller
    {
        public GamePadState gamePad;
        /// <summary>
        /// Auto-repeat interval in milliseconds for held directions.
        /// </summary>
        private const int HoldTime = 180;
        private GamePadState previousGamePad;
        private KeyboardState previousKeyboardState;
        private float rumbleTimer;
        public KeyboardState keyboard;
        public string playerName;
        public bool A, B, X, Y, left, right, up, down, start, back;
        public bool holdingDown;
        /// <summary>
        /// holdingDown is reported only while this is true, and Update sets it back to true
        /// whenever down is released, so any code that sets it false blocks holdingDown until the
        /// next release.
        /// </summary>
        public bool allowHoldDown = true;
        public PlayerIndex player;
        public bool connected;
        private int upTime, downTime, leftTime, rightTime;
        private bool enableRumble;

        public Controller(PlayerIndex index)
        {
            this.player = index;
            gamePad = GamePad.GetState(player);
            // Setting the previous state equal to the current one means a button already held at
            // creation does not count as a press on the first Update.
            previousGamePad = GamePad.GetState(player);
            playerName = "Anonymous";
            // Falls back to "Anonymous" when no gamer is signed in on this player index.
            if (Gamer.SignedInGamers[player] != null)
                playerName = Gamer.SignedInGamers[player].Gamertag;
            keyboard = Keyboard.GetState();
            previousKeyboardState = Keyboard.GetState();
            enableRumble = false;
            rumbleTimer = 0f;
        }

        public void GetSignIn()
        {
            if (Gamer.SignedInGamers[player] == null)
            {
                // Opens the sign-in panel only when the Guide is not already showing; a later call
                // picks up the name once someone has signed in.
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(1, false);
                }
            }
            else
                playerName = Gamer.SignedInGamers[player].Gamertag;
        }

        public void GetPlayerName()
        {
            if (Gamer.SignedInGamers[player] != null)
            {
                playerName = Gamer.SignedInGamers[player].Gamertag;
            }
            else
                playerName = "Anonymous";
        }

        /// <summary>
        /// Starts a 250 ms vibration at 0.45 on both motors; Update counts it down and turns it
        /// off.
        /// </summary>
        public void StartRumble()
        {            
            rumbleTimer = 250f;
            enableRumble = true;
            GamePad.SetVibration(player, .45f, .45f);
        }

        public void Update(GameTime gameTime)
        {

            gamePad = GamePad.GetState(player);
            keyboard = Keyboard.GetState();

            connected = gamePad.IsConnected;

            // Each flag is true only on the frame of the press: this frame pressed and the last
            // frame released. Holding the button keeps the flag false on later frames.
            back = ((gamePad.Buttons.Back == ButtonState.Pressed &&
                previousGamePad.Buttons.Back == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape)));
            start = ((gamePad.Buttons.Start == ButtonState.Pressed &&
                previousGamePad.Buttons.Start == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.S) && previousKeyboardState.IsKeyUp(Keys.S)));
            // A can be pressed with the gamepad A button or with Space, A or Enter on the
            // keyboard.
            A = ((gamePad.Buttons.A == ButtonState.Pressed &&
                previousGamePad.Buttons.A == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space)) ||
                (keyboard.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A)) ||
                (keyboard.IsKeyDown(Keys.Enter) && previousKeyboardState.IsKeyUp(Keys.Enter)));
            B = ((gamePad.Buttons.B == ButtonState.Pressed &&
                previousGamePad.Buttons.B == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)));
            X = ((gamePad.Buttons.X == ButtonState.Pressed &&
                previousGamePad.Buttons.X == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)));
            Y = ((gamePad.Buttons.Y == ButtonState.Pressed &&
                previousGamePad.Buttons.Y == ButtonState.Released) ||
                (keyboard.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y)));

            // The stick counts as a press only on the frame it crosses 0.4, the same as a button
            // edge.
            right = ((keyboard.IsKeyDown(Keys.Right) &&
                previousKeyboardState.IsKeyUp(Keys.Right)) ||
                (gamePad.DPad.Right == ButtonState.Pressed &&
                previousGamePad.DPad.Right == ButtonState.Released) ||
                (gamePad.ThumbSticks.Left.X > 0.4 && previousGamePad.ThumbSticks.Left.X < 0.4));
            left = ((keyboard.IsKeyDown(Keys.Left) &&
                previousKeyboardState.IsKeyUp(Keys.Left)) ||
                (gamePad.DPad.Left == ButtonState.Pressed &&
                previousGamePad.DPad.Left == ButtonState.Released) ||
                (gamePad.ThumbSticks.Left.X < -0.4 && previousGamePad.ThumbSticks.Left.X > -0.4));
            up = ((keyboard.IsKeyDown(Keys.Up) &&
                previousKeyboardState.IsKeyUp(Keys.Up)) ||
                (gamePad.DPad.Up == ButtonState.Pressed &&
                previousGamePad.DPad.Up == ButtonState.Released) ||
                (gamePad.ThumbSticks.Left.Y > 0.4 && previousGamePad.ThumbSticks.Left.Y < 0.4));
            down = ((keyboard.IsKeyDown(Keys.Down) &&
                previousKeyboardState.IsKeyUp(Keys.Down)) ||
                (gamePad.DPad.Down == ButtonState.Pressed &&
                previousGamePad.DPad.Down == ButtonState.Released) ||
                (gamePad.ThumbSticks.Left.Y < -0.4 && previousGamePad.ThumbSticks.Left.Y > -0.4));


            // Unlike the edge flags, this stays true on every frame that down is held.
            if (gamePad.DPad.Down == ButtonState.Pressed || 
                gamePad.ThumbSticks.Left.Y < -0.4 || keyboard.IsKeyDown(Keys.Down))
            {
                if (allowHoldDown)
                    holdingDown = true;
                else
                    holdingDown = false;
            }
            else
            {
                holdingDown = false;
                allowHoldDown = true;
            }

            // While up is held, the elapsed time adds up, and at 180 ms up fires again and the
            // count restarts. At about 16 ms per frame, it repeats every 12th frame after the
            // first press.
            if (gamePad.DPad.Up == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.Y > 0.4 || keyboard.IsKeyDown(Keys.Up))
                upTime += gameTime.ElapsedGameTime.Milliseconds;
            else
                upTime = 0;
            if (upTime >= HoldTime)
            {
                up = true;
                upTime = 0;
            }

            if (gamePad.DPad.Down == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.Y < -0.4 || keyboard.IsKeyDown(Keys.Down))
                downTime += gameTime.ElapsedGameTime.Milliseconds;
            else
                downTime = 0;

            if (downTime >= HoldTime)
            {
                down = true;
                downTime = 0;
            }

            if (gamePad.DPad.Left == ButtonState.Pressed ||
                  gamePad.ThumbSticks.Left.X < -0.4 || keyboard.IsKeyDown(Keys.Left))
                leftTime += gameTime.ElapsedGameTime.Milliseconds;
            else
                leftTime = 0;

            if (leftTime >= HoldTime)
            {
                left = true;
                leftTime = 0;
            }

            if (gamePad.DPad.Right == ButtonState.Pressed ||
                  gamePad.ThumbSticks.Left.X > 0.4 || keyboard.IsKeyDown(Keys.Right))
            {
                rightTime += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
                rightTime = 0;
            if (rightTime >= HoldTime)
            {
                right = true;
                rightTime = 0;
            }

            // Must come after all the edge tests; saving the states earlier would make every edge
            // test compare a state with itself and always give false.
            previousGamePad = gamePad;
            previousKeyboardState = keyboard;


            // The vibration is turned off on the first Update after the countdown has reached zero
            // or gone below it.
            if (enableRumble == true)
            {
                if (rumbleTimer > 0)
                {
                    rumbleTimer -= gameTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    enableRumble = false;
                    rumbleTimer = 0f;
                    GamePad.SetVibration(player, 0f, 0f);
                }
            }
        }// end function update

    } //end class controller


} //end namespace
