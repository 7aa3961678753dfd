using System;

namespace Common.Structs
{
    /// <summary>
    /// Any typed id. Id&lt;T&gt;.Equals compares through it, so ids of different T can match.
    /// </summary>
    public interface IId
    {
        Guid Value { get; }
    }
}
