// Starts the MusicBrainz stand-in by hand: dotnet run --project stubs/musicbrainz -- PORT [releases.json]
using SolleBex.Stubs;

int port = args.Length > 0 ? int.Parse(args[0]) : 5099;
using var stub = new MusicBrainzStub(port, args.Length > 1 ? args[1] : null);
Console.WriteLine("MusicBrainz stand-in at " + stub.Api + " (set SOLLEBEX_MUSICBRAINZ to it); Ctrl+C ends it.");
var end = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; end.TrySetResult(); };
await end.Task;
