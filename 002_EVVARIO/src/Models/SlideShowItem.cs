/*
 * Holds one slide's image and a last-slide flag; the flag switches the derived Aspect from Fill to
 * AspectFit.
 */
namespace EVVARIO.Models
{
    public class SlideShowItem
    {
        public string Image { get; set; }
        public bool Last { get; set; }
        public string Aspect => Last ? "AspectFit" : "Fill";

        public SlideShowItem(string img, bool last = false)
        {
            Image = img;
            Last = last;
        }
    }
}
