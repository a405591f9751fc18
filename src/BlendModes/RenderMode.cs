/*
 * Lists three render modes; Grab comes first, so it is the zero default.
 */
namespace BlendModes
{
	public enum RenderMode
	{
		Grab,
		UnifiedGrab,
		Framebuffer
	}
}
