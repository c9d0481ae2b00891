/// <summary>
/// Declares two callbacks, OnSpawn and OnRecycle, for implementing types.
/// </summary>
public interface ISpawnable
{
    void OnSpawn();
    void OnRecycle();
}
