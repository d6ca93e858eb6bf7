/// <summary>
/// Implementations run whatever action matches the given event number.
/// </summary>
public interface IEvent
{
	void Execution(int eventNo);
}
