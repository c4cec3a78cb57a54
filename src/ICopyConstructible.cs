/// <summary>
/// Generic contract for copying state from another instance into this one.
/// </summary>
public interface ICopyConstructible<T>
{
	void CopyFrom(T source);
}
