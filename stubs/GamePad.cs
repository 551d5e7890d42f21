// Stand-in for the Xbox 360 controller, which these machines don't have: pad
// One is connected and its Start button is down while the S key is held;
// every other button, stick and trigger is at rest.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        // buttons that a test holds down with its own call
        internal static Buttons[] heldButtons = new Buttons[0];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
                return GamePadState.Default;
            List<Buttons> buttons = new List<Buttons>(heldButtons);
            if (Keyboard.GetState().IsKeyDown(Keys.S))
                buttons.Add(Buttons.Start);
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, buttons.ToArray());
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return playerIndex == PlayerIndex.One;
        }
    }
}
