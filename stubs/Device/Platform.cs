// Stand-ins for what an Android phone's MAUI platform gives the app and plain net10.0 lacks: one UI thread
// with its dispatcher, a preferences store kept in a file, the named font sizes, and handlers that stand
// for the native views so that a page's alerts reach the screen.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace StandInDevice;

/// <summary>The UI thread: runs every posted action in turn and counts the work still owed to it.</summary>
public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
	readonly BlockingCollection<Action> queue = new();
	readonly Thread thread;
	int pending;

	public UiThread()
	{
		thread = new Thread(() =>
		{
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try { action(); }
				catch (Exception e) { Console.Error.WriteLine(e); }
				finally { OperationCompleted(); }
			}
		}) { IsBackground = true };
		thread.Start();
	}

	public override void Post(SendOrPostCallback callback, object state)
	{
		OperationStarted();
		queue.Add(() => callback(state));
	}

	// async void handlers report here while they run, so Run waits for their awaits too.
	public override void OperationStarted() => Interlocked.Increment(ref pending);

	public override void OperationCompleted()
	{
		lock (queue)
			if (Interlocked.Decrement(ref pending) == 0)
				Monitor.PulseAll(queue);
	}

	/// <summary>Runs the action on this thread and returns once nothing is left to do.</summary>
	public void Run(Action action)
	{
		Dispatch(action);
		lock (queue)
			while (pending > 0)
				Monitor.Wait(queue);
	}

	public bool IsDispatchRequired => Thread.CurrentThread != thread;

	public bool Dispatch(Action action)
	{
		Post(_ => action(), null);
		return true;
	}

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		Task.Delay(delay).ContinueWith(_ => Dispatch(action));
		return true;
	}

	public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

	public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;
}

/// <summary>The app's preferences, kept in a file so that the next start finds them.</summary>
public sealed class FilePreferences(string path) : IPreferences
{
	readonly Dictionary<string, string> values = File.Exists(path)
		? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
		: new();

	static string Key(string key, string sharedName) => $"{sharedName}/{key}";

	public bool ContainsKey(string key, string sharedName = null) => values.ContainsKey(Key(key, sharedName));

	public void Remove(string key, string sharedName = null)
	{
		values.Remove(Key(key, sharedName));
		Save();
	}

	public void Clear(string sharedName = null)
	{
		foreach (var key in values.Keys.Where(k => k.StartsWith(Key("", sharedName))).ToList())
			values.Remove(key);
		Save();
	}

	public void Set<T>(string key, T value, string sharedName = null)
	{
		values[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture);
		Save();
	}

	public T Get<T>(string key, T defaultValue, string sharedName = null) =>
		values.TryGetValue(Key(key, sharedName), out var value)
			? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
			: defaultValue;

	void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));
}

/// <summary>Android's sizes for the named font sizes that the pages use.</summary>
public sealed class NamedFontSizes : IFontNamedSizeService
{
	public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
	{
		NamedSize.Large => 22,
		NamedSize.Title => 24,
		_ => 14,
	};}

/// <summary>Stands for a page's native view.</summary>
public sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>(), new CommandMapper<IView, PageHandler>
{
	// A NavigationPage waits for the platform to finish each navigation it asks for; the text screen has
	// nothing to animate, so it is finished at once.
	[nameof(IStackNavigation.RequestNavigation)] = (_, view, request) =>
		((IStackNavigation)view).NavigationFinished(((NavigationRequest)request).NavigationStack),
})
{
	protected override object CreatePlatformView() => new();
}

/// <summary>Stands for the native window.</summary>
public sealed class WindowHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, WindowHandler>())
{
	protected override object CreatePlatformElement() => new();
}
