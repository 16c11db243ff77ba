namespace Bramevan.Core
{
    /// <summary>
    /// Set isBreak to have a pending asset callback receive null instead of an instance.
    /// </summary>
    public class Clock
    {
        public bool isBreak;
    }
}
