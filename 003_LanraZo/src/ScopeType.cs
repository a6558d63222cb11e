/*
 * Three scopes with fixed values 1 to 3: parent, section, site.
 */
namespace LanraZo
{
	public enum ScopeType
	{
		Parent = 1,
		Section = 2,
		Site = 3
	}
}
