/*
 * Frame subclass holding two public shadow offset values, each defaulting to 2.
 */
using Xamarin.Forms;

namespace meltetix
{
    public class CustomFrame : Frame
    {
        public float ShadowOffesetX = 2f;
        public float ShadowOffesetY = 2f;

        public CustomFrame()
        {

        }
    }
}
