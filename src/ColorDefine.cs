/*
 * Holds UI color hex strings. The level panel entries are six-digit RGB, and the others are eight
 * digits with alpha last.
 */
namespace SydaTia.Game
{
    public class ColorDefine
    {
        public static readonly string[] LEVELPANEL_TXTCOLOR = new string[] { "fe5115", "792f9d", "225db6", "5d9254", "b37941" };

        public const string GIFTPANEL_TXTCOLOR = "E96015FF";
        public const string GIFTPANEL_TXTCOLOR_GRAY = "9F9F9FFF";
        public const string GIFTPANEL_BGCOLOR_DEFAULT = "F9F7EFFF";
        public const string GIFTPANEL_BGCOLOR_UNLOCK = "CFCDC4FF";
        public const string GIFTPANEL_BGCOLOR_DOUBLE = "E65879FF";

        public const string LEVELPUZZLE_SHINYCOLOR = "A9FFB8FF";
        /// <summary>
        /// Has the same RGB as the shiny color with alpha 00, so it is fully transparent.
        /// </summary>
        public const string LEVELPUZZLE_NOSHINECOLOR = "A9FFB800";
    }
}
