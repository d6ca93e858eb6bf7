/// <summary>
/// Empty abstract base; its type parameter is the deriving record class itself.
/// </summary>
public abstract class RecordBase<Type>
{
	protected RecordBase()
	{
	}
}
