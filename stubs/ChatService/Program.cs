// Stand-in for the app's login server (login.php) and chat server (sendchatmessage.php). Users come from
// users.json beside it. The answers stand in for a language model: each repeats the question and tells
// where it stands in its conversation, so that the context carried by context_id shows.
using System.Collections.Concurrent;
using System.Text.Json;

ChatServer.Build(args).Run();

public static class ChatServer
{
	public static WebApplication Build(string[] args)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		var users = JsonSerializer.Deserialize<User[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")));
		var conversations = new ConcurrentDictionary<string, string[]>();
		var lastId = 0;

		app.MapPost("/login.php", (LoginRequest request) =>
			users.FirstOrDefault(u => u.username == request.username && u.password == request.password) is User user
				? Results.Json(new { status = "success", userdata = new { user.user_id, user.firstname, user.lastname } })
				: Results.Json(new { status = "failed" }));

		app.MapPost("/sendchatmessage.php", (ChatRequest request) =>
		{
			string[] earlier = [];
			if (!string.IsNullOrEmpty(request.context_id) && !conversations.TryGetValue(request.context_id, out earlier))
				return Results.Json(new { status = "failed" });
			string[] questions = [.. earlier, request.prompt];
			var id = Interlocked.Increment(ref lastId).ToString();
			conversations[id] = questions;
			var answer = $"You asked \"{request.prompt}\": question {questions.Length} of this conversation, which began with \"{questions[0]}\".";
			return Results.Json(new { status = "success", data = new { id, answer } });
		});
		return app;
	}

	record User(string user_id, string username, string password, string firstname, string lastname);

	record LoginRequest(string username, string password);

	record ChatRequest(string user_id, string prompt, string context_id);
}
