/*
 * A GUI header showing each WebResult's publisher name, with name, width and visibility taken
 * straight from the constructor.
 */
using SearchLibrary.GUI;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
    public class HeaderPublisher : Header
    {
        public HeaderPublisher(string inName, int inWidth, bool inVis)
            : base()
        {
            name = inName;
            width = inWidth;
            visible = inVis;
        }

        public override object provideMatch(Result inResult)
        {
            // Any other Result type, and null, give null.
            if (inResult is WebResult)
                return ((WebResult)inResult).getPublisher();
            return null;
        }
    }
}
