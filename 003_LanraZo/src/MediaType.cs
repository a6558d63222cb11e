/*
 * Media a page can target; File sends LanraZoPage output to a file.
 */
namespace LanraZo
{
	public enum MediaType
	{
		All,
		Screen,
		Print,
		File,
		Dialog,
		Handheld
	}
}
