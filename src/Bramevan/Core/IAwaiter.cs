using System.Runtime.CompilerServices;

namespace Bramevan.Core
{
        /// <summary>
        /// 异步 Awaiter 通用接口、状态机
        /// </summary>
        public interface IAwaiter : INotifyCompletion
        {
                /// <summary>
                /// 结束
                /// </summary>
                bool IsCompleted { get; }
                
                /// <summary>
                /// 获取结果(释放Awaiter，放回池子中)
                /// </summary>
                void GetResult();
        }

        /// <summary>
        /// 异步 Awaiter 通用接口、状态机
        /// </summary>
        /// <typeparam name="TResult">返回值</typeparam>
        public interface IAwaiter<out TResult> : INotifyCompletion
        {
                /// <summary>
                /// 完成
                /// </summary>
                bool IsCompleted { get; }
                
                /// <summary>
                /// 获取结果
                /// </summary>
                TResult GetResult();
        }
}
