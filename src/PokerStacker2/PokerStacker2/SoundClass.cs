/*
 * Lets one sound effect overlap itself by keeping two playback instances. Play starts whichever
 * instance is idle, preferring the first, and restarts the first if both are busy.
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
    public class SoundClass
    {
        public SoundEffectInstance si, si2;

        public SoundClass(SoundEffect s)
        {
            si = s.CreateInstance();
            si2 = s.CreateInstance();
        }

        public void Play()
        {
            if (si.State == SoundState.Playing)
            {
                if (si2.State == SoundState.Playing)
                    si.Play();
                else
                    si2.Play();
            }
            else
                si.Play();
        }
    }// end class soundclass
}// end namespace
