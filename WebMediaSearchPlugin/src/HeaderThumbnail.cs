/*
 * A GUI header whose per-result value is the WebResult's downloaded thumbnail Image rather than
 * text.
 */
using SearchLibrary.GUI;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
    public class HeaderThumbnail : Header
    {
        public HeaderThumbnail(string inName, int inWidth, bool inVis)
            : base()
        {
            // Cleared since provideMatch returns an Image, which stays null until a thumbnail
            // download succeeds.
            providesString = false;
            name = inName;
            width = inWidth;    
            visible = inVis;
        }

        public override object provideMatch(Result inResult)
        {
            if(inResult is WebResult)
                return ((WebResult)inResult).getThumbnailImage();
            return null;
        }
    }
}
