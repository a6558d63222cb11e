namespace LanraZo
{
	public enum SqlRepeaterCacheType
	{
		None,
		QueryResults,
		HTML
	}
}
