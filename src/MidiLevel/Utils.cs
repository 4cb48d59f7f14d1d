/*
 * Writes log lines prefixed with the time of day to the millisecond, and finds sprite edges from
 * the transform position plus half of the world bounds.
 */
using UnityEngine;

namespace MidiLevel
{
    public static class Utils
    {
        public static void Log(string msg)
        {
            Debug.Log(System.DateTime.Now.ToString("HH:mm:ss.fff") + " : " + msg);
        }

        /// <summary>
        /// Assumes the sprite is centred on its transform, e.g. x 3 and width 2 give left 2 and
        /// right 4.
        /// </summary>
        public static float getXLeft(SpriteRenderer spr)
        {
            return spr.transform.position.x - spr.bounds.size.x / 2f;
        }

        public static float getXRight(SpriteRenderer spr)
        {
            return spr.transform.position.x + spr.bounds.size.x / 2f;
        }

        public static float getYTop(SpriteRenderer spriteRenderer)
        {
            return spriteRenderer.transform.position.y + spriteRenderer.bounds.size.y / 2f;
        }

        public static float getYBottom(SpriteRenderer spriteRenderer)
        {
            return spriteRenderer.transform.position.y - spriteRenderer.bounds.size.y / 2f;
        }
    }
}
