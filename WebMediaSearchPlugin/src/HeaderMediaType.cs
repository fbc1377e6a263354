/*
 * A GUI header showing each WebResult's media type string, with name, width and visibility taken
 * straight from the constructor.
 */
using SearchLibrary.GUI;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
    public class HeaderMediaType : Header
    {
        public HeaderMediaType(string inName, int inWidth, bool inVis)
            : base()
        {
            name = inName;
            width = inWidth;
            visible = inVis;
        }

        public override object provideMatch(Result inResult)
        {
            // Non-WebResult results yield null.
            if (inResult is WebResult)
                return ((WebResult)inResult).getMediaType();
            return null;
        }
    }
}
