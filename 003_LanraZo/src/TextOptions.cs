/*
 * Combinable text-handling flags; Default is zero and each option is a distinct bit.
 */
using System;

namespace LanraZo
{
	[Flags()]
	public enum TextOptions
	{
		Default = 0,
		PreserveHtml = 1,
		PreserveAltText = 2,
		PreserveWhitespace = 4,
		EncodeHtml = 8
	}
}
