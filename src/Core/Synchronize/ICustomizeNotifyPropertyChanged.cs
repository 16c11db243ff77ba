/*
 * Property-change notifier that also exposes what changed as a BetterList of strings.
 */
using System.ComponentModel;

namespace Core.Synchronize
{
    public interface ICustomizeNotifyPropertyChanged:INotifyPropertyChanged
    {
        /// <summary>
        /// 变化信息
        /// </summary>
        public BetterList<string> changedInfo { get; }
    }
}
