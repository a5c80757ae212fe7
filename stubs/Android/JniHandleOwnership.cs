// Stand-in for Android's Android.Runtime.JniHandleOwnership: how a Java handle handed to a managed
// object is owned. There is no Java side here; the start passes DoNotTransfer with no handle.
namespace Android.Runtime;

public enum JniHandleOwnership
{
	DoNotTransfer = 0,
}
