/// <summary>
/// A blueprint slot of Fred's trap; a wrongly placed object is snapped onto it before it goes back
/// to the tray.
/// </summary>
public class Place : BlueprintObject
{
}
