/*
 * Extension that lazily drops null elements from a sequence; the filter runs only when the result
 * is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velteto.CmcSwift.Domain.Foundation
{
	public static class CollectionHelper
	{
		public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> collection)
		{
			return collection.Where(x => x != null);
		}
	}
}
