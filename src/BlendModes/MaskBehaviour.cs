/*
 * Lists two mask behaviours; Cutout comes first, so it is the zero default.
 */
namespace BlendModes
{
	public enum MaskBehaviour
	{
		Cutout,
		Normal
	}
}
