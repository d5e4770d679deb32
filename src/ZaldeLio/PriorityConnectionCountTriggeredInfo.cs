/*
 * Holds one rule key made of a priority and two port counts. Outside code creates one through the
 * public factory, because the class is internal. The copy constructor gives a separate instance
 * with the same three values.
 */
namespace ZaldeLio
{
    public class PriorityConnectionCountTriggeredInfoFactory
    {
        public static IPriorityConnectionCountTriggeredInfo CreatePriorityConnectionCountTriggeredInfo(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            return new PriorityConnectionCountTriggeredInfo(iPriority, iCurrentPortCount, iPreviousPortCount);
        }
    }
    internal class PriorityConnectionCountTriggeredInfo : IPriorityConnectionCountTriggeredInfo
    {
        public int Priority { get; set; }
        public int CurrentPortCount { get; set; }
        public int PreviousPortCount { get; set; }
        #region Constructors/Destructor
        internal PriorityConnectionCountTriggeredInfo(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            Priority = iPriority;
            CurrentPortCount = iCurrentPortCount;
            PreviousPortCount = iPreviousPortCount;
        }
        /// <summary>
        /// Copies field by field from any implementation of the interface and produces this
        /// concrete type.
        /// </summary>
        internal PriorityConnectionCountTriggeredInfo(IPriorityConnectionCountTriggeredInfo rhs)
        {
            Priority = rhs.Priority;
            CurrentPortCount = rhs.CurrentPortCount;
            PreviousPortCount = rhs.PreviousPortCount;
        }
        #endregion Constructors/Destructor
    }
}
