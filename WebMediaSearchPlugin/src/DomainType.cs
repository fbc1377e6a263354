using System;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Class which represents the domains as a filter field
	/// </summary>
	public class DomainType : SearchLibrary.FilterType
	{
		private string domain;
		
		/// <summary>
		/// Constructor <c>DomainType</c> creates a new filter type based on the 
		/// snapshot type.
		/// </summary>
		/// <param name="inName"> the name of the snapshot type as it 
		/// should be displayed on the GUI</param>
		/// <param name="inAllowed"> whether the snapshot type will be 
		/// allowed by default in the filters.</param>
		public DomainType(string inName, bool inAllowed)
		{
			// This constructor leaves the domain null, so no string ever matches it.
			allowed = inAllowed;
			name = inName;
			other = false;
		}
		/// <summary>
		/// Constructor <c>DomainType</c> creates a new filter type based on 
		/// the snapshot type.
		/// </summary>
		/// <param name="inName"> the name of the snapshot type as it should 
		/// be displayed on the GUI</param>
		/// <param name="inAllowed"> whether the snapshot type will be 
		/// allowed by default in the filters.</param>
		/// <param name="inOther"> whether the snapshot type will include a 
		/// range or undetermined values.</param>
		/// <param name="inDomain"> the domain string to match.</param>
		public DomainType(string inName, bool inAllowed, bool inOther, 
			string inDomain)
		{
			// The domain stored here is the only value matches compares against.
			allowed = inAllowed;
			name = inName;
			other = inOther;
			domain = inDomain;
		}

		/// <summary>
		/// Method <c>matches</c> return true if a domain object string matches 
		/// the domain that this filter represents.
		/// </summary>
		/// <param name="inDomain"> the URL object to match.</param>
		/// <returns> a boolean value indicating whether the parameter matches.</returns>
		public override bool matches(object inDomain)
		{
			bool match = false;
			// The comparison is exact and case-sensitive; a null or non-string domain never
			// matches.
			if(inDomain is string) match = ((string) inDomain).Equals(domain);
			return match;
		}

		/// <summary>
		/// Method <c>provideMatchObject</c> returns the domain
		/// matched object from the inResult.
		/// </summary>
		/// <param name="inResult"> the generic result. </param>
		/// <returns> object the domain of the result.</returns>
		public override object provideMatchObject (SearchLibrary.Result inResult)
		{
			// Non-web results give null, which matches returns false for.
			if(inResult is WebResult)        
				return ((WebResult) inResult).getDomain();
			else
				return null;
		}
	}
}
