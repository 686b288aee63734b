using System.Runtime.CompilerServices;
using Client.GUI.Base.Prism;
using NLog;

namespace Client.GUI.Base.Data
{
    /// <summary>
    /// BindableBase with a logger named after the concrete type; every change made through
    /// SetProperty is logged at Debug level.
    /// </summary>
    public abstract class BindableBaseExt : BindableBase
    {
        protected BindableBaseExt()
        {
            Logger = LogManager.GetLogger(GetType().Name);
        }

        protected Logger Logger { get; }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var oldValue = storage;
            if (!base.SetProperty(ref storage, value, propertyName))
            {
                return false;
            }

            Logger.Debug("{0}: {1} -> {2}", propertyName, oldValue, value);
            return true;
        }

        /// <summary>
        /// For values that change too often to log, such as prices and times.
        /// </summary>
        protected bool SetPropertyWithoutLogging<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return base.SetProperty(ref storage, value, propertyName);
        }
    }
}
