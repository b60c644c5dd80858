/*
 * Lays out two UI elements side by side, centred as a group around x = 0 of their parent, using
 * each element's preferred width and a gap; only the x positions change.
 */
namespace SydaTia.Game
{
    using UnityEngine;
    using UnityEngine.UI;
    public class UICenterHelper
    {
        public static void CenterImageWithText(Image img,Text text, float offset)
        {
            float textWidth = text.preferredWidth;
            float imgWidth = img.preferredWidth;
            // Example: image 40, text 100 and offset 10 give a width of 150 and a start of -75.
            // The image centre goes to -55 and the text x to -25, which is its left edge when the
            // text pivot is at the left.
            float contentWidth = textWidth + imgWidth + offset;
            float startX = -contentWidth * 0.5f;
            Vector3 imgPos = img.transform.localPosition;
            imgPos.x = startX + imgWidth * 0.5f;
            img.transform.localPosition = imgPos;
            Vector3 textPos = text.transform.localPosition;
            textPos.x = startX + imgWidth + offset;
            text.transform.localPosition = textPos;
        }
        public static void CenterTextWithText(Text textOne,Text textTwo, float offset)
        {
            float textOneWidth = textOne.preferredWidth;
            float textTwoWidth = textTwo.preferredWidth;
            // Same layout with a text first: the first text's centre is placed, while the second
            // text's x marks its left edge.
            float contentWidth = textOneWidth + textTwoWidth + offset;
            float startX = -contentWidth * 0.5f;
            Vector3 imgPos = textOne.transform.localPosition;
            imgPos.x = startX + textOneWidth * 0.5f;
            textOne.transform.localPosition = imgPos;
            Vector3 textPos = textTwo.transform.localPosition;
            textPos.x = startX + textOneWidth + offset;
            textTwo.transform.localPosition = textPos;
        }
    }
}
