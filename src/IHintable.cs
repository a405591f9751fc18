/// <summary>
/// A minigame that HintManager can show a hint in.
/// </summary>
public interface IHintable
{
    bool CanShowHint();

    void OnShowHint();
}
