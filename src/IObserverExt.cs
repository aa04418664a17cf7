using UnityEngine;

/// <summary>
/// Generic observer: status is the message id, and opt carries optional extra data.
/// </summary>
public interface IObserverExt<T>
{
    /// <summary>
    /// 消息通知
    /// </summary>
    /// <param name="status">消息号</param>
    /// <param name="subject">行为主体</param>
    /// <param name="opt">附加参数</param>
    void Notify(long status, T subject, object opt);
}
