/*
 * Trigger for an activity rule: a priority plus current and previous port counts, all settable.
 */
namespace ZaldeLio
{
   public interface IPriorityConnectionCountTriggeredInfo
   {
      int Priority { get; set; }
      int CurrentPortCount { get; set; }
      int PreviousPortCount { get; set; }
   }
}
