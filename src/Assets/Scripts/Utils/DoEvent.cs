// A step a designer can "do": an event that fires when invoked (DoPatterns invokes the steps of its patterns).
public class DoEvent : GeneralUnityEvent
{
}
