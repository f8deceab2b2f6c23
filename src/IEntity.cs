/// <summary>
/// An entity answers a message of type T and an untyped parameter with an untyped result.
/// </summary>
public interface IEntity<T>
{
	object ProcessMsg(T msg, object param);
}
