// Stand-in for Android's Android.Runtime.ResourceIdManager. On a phone it renumbers the resource ids of
// referenced Android libraries; here no library brings resources, so the ids in Resource stay as they are.
namespace Android.Runtime;

public static class ResourceIdManager
{
	public static void UpdateIdValues()
	{
	}
}
