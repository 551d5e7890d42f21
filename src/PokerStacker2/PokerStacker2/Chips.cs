/*
 * Draws an amount of money as a stack of chips. The stack is built from 20000, 1000, 100, 25 and 5
 * chip textures, largest first, and drawn upward with an 8-pixel step. SetValue rebuilds the list
 * of textures whenever the amount changes, and Draw only reads that list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PokerStacker2
{
    public class Chips
    {
        private List<Texture2D> sprites;
        protected Texture2D spriteChip5, spriteChip25, spriteChip100, spriteChip1000, spriteChip20K;
        public int value;
        public Vector2 position;

        public Chips(ContentManager Content)
        {
            spriteChip100 = Content.Load<Texture2D>("Chips/Chip100");
            spriteChip1000 = Content.Load<Texture2D>("Chips/Chip1000");
            spriteChip25 = Content.Load<Texture2D>("Chips/Chip25");
            spriteChip5 = Content.Load<Texture2D>("Chips/Chip5");
            spriteChip20K = Content.Load<Texture2D>("Chips/Chip20K");

            value = 0;
            
            sprites = new List<Texture2D>();
            // Screen position of the bottom chip; each later chip is drawn above it.
            position = new Vector2(230, 475);
        }

        public void SetValue(int chipValues)
        {
            sprites.Clear();
            value = chipValues;
            int tempValue = value;
            // Breaks the amount down greedily from the largest chip; for example, 1230 gives one
            // 1000, two 100s, one 25 and one 5. A remainder under 5 gets no chip, and a negative
            // amount gives an empty stack, but value keeps the full figure.
            int count = tempValue / 20000;
            for (int n = 0; n < count; n++)
            {
                sprites.Add(spriteChip20K);
                tempValue -= 20000;
            }

            count = tempValue / 1000;
            for (int n = 0; n < count; n++)
            {
                sprites.Add(spriteChip1000);
                tempValue -= 1000;
            }
            count = tempValue / 100;
            for (int n = 0; n < count; n++)
            {
                sprites.Add(spriteChip100);
                tempValue -= 100;
            }
            count = tempValue / 25;
            for (int n = 0; n < count; n++)
            {
                sprites.Add(spriteChip25);
                tempValue -= 25;
            }
            count = tempValue / 5;
            for (int n = 0; n < count; n++)
            {
                sprites.Add(spriteChip5);
                tempValue -= 5;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            int offset = 0;
            foreach (Texture2D s in sprites)
            {

                // Each chip is drawn 8 pixels higher than the last and over it, so the largest
                // chips sit at the bottom of the stack.
                spriteBatch.Draw(s, new Vector2(position.X, position.Y - offset), Color.White);
                offset += 8;
            }
        }
    }// end class Chips
}// end namespace
