/// <summary>
/// Holds a fixed version string in a public, writable static field.
/// </summary>
public static class SvnVersion
{
    public static string Version = "123456";
}
