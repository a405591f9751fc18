/// <summary>
/// Lists four message identifiers, numbered implicitly from zero in declaration order.
/// </summary>
public enum MessageIDs
{
	MSG_EnableSound,
	MSG_EnableMusic,
	MSG_Pause,
	MSG_QuitGameplay,
}
