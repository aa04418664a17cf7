/// <summary>
/// Observer of a subject that notifies with a status bit mask (e.g. UserDatas.NotiFyStatus).
/// Notify returns whether the observer handled the change.
/// </summary>
public interface IObserver<T>
{
    bool Notify(long status, T subject);

    void BeforeAttach(T subject);

    void BeforeDetach(T subject);
}
