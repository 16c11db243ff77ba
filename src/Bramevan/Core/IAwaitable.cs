using System.Runtime.CompilerServices;

namespace Bramevan.Core
{
    /// <summary>
    /// 异步 Awaitable 通用接口
    /// </summary>
    /// <typeparam name="TAwaiter">异步Awaiter</typeparam>
    public interface IAwaitable<out TAwaiter> where TAwaiter : IAwaiter
    {
        /// <summary>
        /// 得到自己
        /// </summary>
        /// <returns></returns>
        TAwaiter GetAwaiter();
    }

    /// <summary>
    /// 异步 Awaitable 通用接口
    /// </summary>
    /// <typeparam name="TAwaiter">异步Awaiter</typeparam>
    /// <typeparam name="TResult">异步返回结果</typeparam>
    public interface IAwaitable<out TAwaiter, out TResult> where TAwaiter : IAwaiter<TResult>
    {
        /// <summary>
        /// 得到自己
        /// </summary>
        /// <returns></returns>
        TAwaiter GetAwaiter();
    }
}
