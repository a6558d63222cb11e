/*
 * Contract for objects that report their cache state, key and lifetime, and can add themselves to
 * the cache.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace LanraZo
{
	public interface ICacheable
	{
		bool ShouldCache { get; }
		bool IsCached { get; }
		bool IsCacheEmpty { get; }
		string CacheKey { get; }
		TimeSpan CacheTime { get; }

		void AddToCache();
	}
}
