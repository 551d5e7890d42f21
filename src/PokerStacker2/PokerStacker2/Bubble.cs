/*
 * Shows a tip bubble for six seconds. It grows from nothing to full size and only then shows its
 * text. NewTip sets the text and restarts both the lifetime countdown and the grow animation.
 * Update counts the lifetime down, clears the tip when the time runs out, and steps currentFrame
 * from 15 to 0 once per 8 ms. Draw scales the bubble by (15 - frame) / 15 and draws nothing while
 * the text is empty.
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
    public class Bubble
    {
        public Texture2D sprite;
        public int timer;
        public string text;
        public Vector2 position, textPosition;
        private const int NUM_FRAMES = 15;
        private SpriteFont boldFont;
        protected float expandTimer = 0f;
        protected float expandInterval = 8f;
        protected Vector2 origin;
        protected int currentFrame = NUM_FRAMES;
        public bool expanding;

        public Bubble(ContentManager Content)
        {
            sprite = Content.Load<Texture2D>("TipBubble");
            position = new Vector2(1019, 507);
            textPosition = new Vector2(915, 475);
            timer = 0;
            text = "";
            origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
            boldFont = Content.Load<SpriteFont>("Fonts/BoldTinyFont");
        }

        public void NewTip(string tipText)
        {
            // Lifetime in milliseconds; Update subtracts elapsed time and calls Clear once it
            // reaches zero or below.
            timer = 6000;
            text = tipText;
            expandTimer = 0f;
            currentFrame = NUM_FRAMES;
            expanding = true;
        }

        public void Clear()
        {
            timer = 0;
            // An empty text is what hides the bubble in Draw.
            text = "";
            expanding = false;
            expandTimer = 0f;
        }


        public void Update(GameTime gameTime)
        {
            if (timer > 0)
            {
                timer -= gameTime.ElapsedGameTime.Milliseconds;
                if (timer <= 0)
                    Clear();
            }

            if (expanding)
            {

                expandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (expandTimer > expandInterval)
                {
                    currentFrame--;
                    expandTimer = 0f;
                }
                // Expansion stops at frame 0, and the frame stays there, so the full size and the
                // text remain until the next NewTip resets it.
                if (currentFrame == 0)
                {
                    expanding = false;
                }
            }
        }// end update

        public void Draw(SpriteBatch spriteBatch)
        {
            if (text != "")
            {
                // The scale rises as the frame falls: frame 15 gives 0, frame 5 gives 10/15 ≈
                // 0.67, and frame 0 gives 1.
                spriteBatch.Draw(sprite, position, null, Color.White, 0f,
                origin, (float)(NUM_FRAMES - currentFrame) / NUM_FRAMES, SpriteEffects.None, 0f);
                // The text appears only once the bubble has reached full size.
                if (currentFrame == 0)
                    spriteBatch.DrawString(boldFont, text, textPosition, Color.Black);
            }

        }



    }// end class Bubble
} // end namespace
