/*
 * Lists three mask modes; Disabled comes first, so it is the zero default.
 */
namespace BlendModes
{
	public enum MaskMode
	{
		Disabled,
		NothingButMask,
		EverythingButMask
	}
}
