/*
 * A GUI header showing each WebResult's title, with name, width and visibility set from the
 * constructor.
 */
using SearchLibrary.GUI;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
    public class HeaderTitle : Header
    {
        public HeaderTitle(string inName, int inWidth, bool inVis) : base()
        {
            name = inName;
            width = inWidth;
            visible = inVis;
        }

        public override object provideMatch(Result inResult)
        {
            // Returns null for any other Result type.
            if (inResult is WebResult)
                return ((WebResult)inResult).getTitle();
            return null;
        }
    }
}
