// The start: a console program that does the phone's part (see Phone.cs). Each input line is
// "N text" to type into entry N or "N" to tap button N; the end of input ends the program.
using StandInDevice;

var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AiChatBotApp");
Directory.CreateDirectory(folder);
var phone = new Phone(Path.Combine(folder, "preferences.json"), Console.Write);
phone.Start();
while (Console.ReadLine() is string line)
	phone.Input(line);
