// Stand-in for Android's Android.App.ApplicationAttribute, which marks the app's Application class for
// the manifest. No Android build runs here, so the mark is all it carries.
namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
}
