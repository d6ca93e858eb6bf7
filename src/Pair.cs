/// <summary>
/// 2つの値の組
/// 構造体なので、辞書から取り出した値を書き換えたときは書き戻す必要がある。
/// </summary>
public struct Pair<T1, T2>
{
	public T1 a;
	public T2 b;

	public Pair(T1 a, T2 b)
	{
		this.a = a;
		this.b = b;
	}
}
