/*
 * Represents a playing card that moves on a grid of 70-pixel cells, bounces between the side
 * columns, and can play a flip animation that shrinks it to zero width, swaps the face and back
 * textures, and widens it again. The constructor loads the face and back textures and reads the
 * rank and suit from the first two characters of the card name. Update applies velocity unless the
 * card is frozen, and while flipping it steps currentFrame from 20 down past -20. Draw uses the
 * absolute frame divided by 20 as the horizontal scale. Reset puts the card back at its start cell
 * and swaps the textures back if it was flipped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace PokerStacker2
{
    public class BlockObject
    {
        public Texture2D sprite, cardBack, tempSprite;
        public Vector2 position, velocity;
        private Vector2 realPosition;
        public bool frozen;
        public bool faceDown;
        public int value;
        public string suit;
        private const int NUM_FRAMES = 20;
        protected float flipTimer = 0;
        protected float flipInterval = 5f;
        protected Vector2 origin;
        /// <summary>
        /// Starts at NUM_FRAMES, so a new card draws at full width (20/20 = 1).
        /// </summary>
        protected int currentFrame = NUM_FRAMES;
        public bool flipping;


        public BlockObject(ContentManager Content, string cardName)
        {
            sprite = Content.Load<Texture2D>("Cards/"+cardName);
            cardBack = Content.Load<Texture2D>("Cards/CardBack70");

            position.X = 0;
            position.Y = 10;
            velocity.X = 0;
            velocity.Y = 0;
            frozen = false;
            faceDown = false;


            // Maps 'A' to 14 so an ace ranks above a king, and maps T, J, Q and K to 10 through
            // 13. Any other first character must be a digit, or Convert.ToInt32 throws; for
            // example "7H" gives value 7 and suit "H".
            if (cardName.Substring(0, 1) == "A")
                value = 14;
            else if (cardName.Substring(0, 1) == "T")
                value = 10;
            else if (cardName.Substring(0, 1) == "J")
                value = 11;
            else if (cardName.Substring(0, 1) == "Q")
                value = 12;
            else if (cardName.Substring(0, 1) == "K")
                value = 13;
            else
                value = System.Convert.ToInt32(cardName.Substring(0, 1));

            suit = cardName.Substring(1, 1);


            // Centring the origin makes the horizontal scale in Draw shrink the card toward its
            // middle instead of toward its left edge.
            origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
        } // end constructor

        public void Reset()
        {
            position.X = 0;
            position.Y = 10;
            velocity.X = 0;
            velocity.Y = 0;
            frozen = false;
            // Swaps the textures back so the card shows its face again after a flip.
            if (faceDown)
            {
                tempSprite = sprite;
                sprite = cardBack;
                cardBack = tempSprite;
                faceDown = false;
            }
        }

        public void flipOver()
        {
            if (flipping == false)
            {
                flipping = true;
                faceDown = true;
                flipTimer = 0f;
                currentFrame = NUM_FRAMES;
            }
        }


        public void Draw(SpriteBatch spriteBatch, bool ghosted)
        {
            // Turns grid cells into screen pixels at 70 pixels per cell, with X growing to the
            // right from 528 and Y growing upward from 585; for example, cell (2,3) draws at (668,
            // 375).
            realPosition.X = 528 + (position.X * 70);
            realPosition.Y = 585 - (position.Y * 70);
            spriteBatch.Draw(sprite, realPosition, null, Color.White, 0f,
                origin, new Vector2((float)Math.Abs(currentFrame) / NUM_FRAMES, 1.0f), SpriteEffects.None, 0f);
        }


        public void Update(GameTime gameTime)
        {
            if (frozen == false)
            {
                //update the position by taking the old position and add velocity to it
                position += velocity;
                //check the x position, if true then the image will bounce off the edge of the screen
                if (position.X <= 0 || position.X >= 4)
                {
                    velocity.X = -velocity.X; //reverses velocity for x value
                }                
            }

            //check condition to flip over
            if (flipping)
            {

                // Adds up real elapsed milliseconds and moves at most one frame per Update once
                // more than 5 ms have built up, so the flip speed depends on the frame rate.
                flipTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (flipTimer > flipInterval)
                {
                    currentFrame--;
                    flipTimer = 0f;
                }
                // At the zero frame the card has no width, so swapping sprite and cardBack here
                // hides the change of face.
                if (currentFrame == 0)
                {
                    tempSprite = sprite;
                    sprite = cardBack;
                    cardBack = tempSprite;
                    
                }
                // Ends the flip and clamps the frame to -20, whose absolute value gives a
                // full-width draw from then on.
                if (currentFrame < (-NUM_FRAMES))
                {
                    flipping = false;
                    currentFrame = -NUM_FRAMES;
                }
            }
        }
    }// end class BlockObject

    
}// end namespace
