/*
 * Bundles a work item's type, its source object and an optional message; the two-argument
 * constructor leaves the message null.
 */
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class WorkItemState
	{
		public WorkItemState(WorkItemType type, object source, string message)
		{
			wiType = type;
			wiSource = source;
			wiMessage = message;
		}

		public WorkItemState(WorkItemType type, object source)
		{
			wiType = type;
			wiSource = source;
			wiMessage = null;
		}

		public object wiSource;
		public string wiMessage;
		public WorkItemType wiType;
	}

}
