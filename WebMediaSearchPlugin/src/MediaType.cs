/*
 * A filter entry for one media type: provideMatchObject extracts a WebResult's media type, and
 * matches compares a value to this entry's name.
 */
using System;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
    public class MediaType : FilterType
    {
        public MediaType(string inName, bool inAllowed)
            : base()
        {
            allowed = inAllowed;
            name = inName;
            other = false;
        }

        /// <summary>
        /// Like the two-argument form, but the caller sets other instead of it being false.
        /// </summary>
        public MediaType(string inName, bool inAllowed, bool inOther)
            : base()
        {
            allowed = inAllowed;
            name = inName;
            other = inOther;
        }

        public override bool matches(object inType)
        {
            bool matches = false;
            // Null and non-string values never match, and the comparison is exact and
            // case-sensitive.
            if (inType is string)
                matches = ((string)inType).Equals(name);
            return matches;
        }

        public override object provideMatchObject(Result inResult)
        {
            if (inResult is WebResult)
                return ((WebResult)inResult).getMediaType();
            return null;
        }
    }
}
