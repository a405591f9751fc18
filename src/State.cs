/// <summary>
/// One state of an owner's DRAVATRO.StateMachine. The owner registers the four virtuals as the
/// state's LOAD (OnEnter), UPDATE (OnUpdate), FIXED_UPDATE (OnFixedUpdate) and UNLOAD (OnExit)
/// callbacks; the base versions do nothing.
/// </summary>
public class State<T>
{
	private T m_Owner;

	protected T Owner
	{
		get { return m_Owner; }
	}

	public State(T i_Owner)
	{
		m_Owner = i_Owner;
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnFixedUpdate()
	{
	}

	public virtual void OnExit()
	{
	}
}
