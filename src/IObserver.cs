/// <summary>
/// Observer callback with no payload; a subject calls OnNotify to signal a change.
/// </summary>
public interface IObserver
{
	void OnNotify();
}
