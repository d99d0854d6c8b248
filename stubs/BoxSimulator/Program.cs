// Stand-in for the USB box and the bike: `dotnet run --project stubs/BoxSimulator -- PORT`; stdin "off BAT", "on BAT", "fault", "refuse" (firmware packets).
using ElneLia.Common;

var box = new BoxSimulator.Box();
box.Start(int.Parse(args[0]));
Console.WriteLine($"box stand-in on 127.0.0.1:{box.Port}");
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ');
    if (words[0] == "fault") box.Fault = !box.Fault;
    else if (words[0] == "refuse") box.RefuseFirmware = !box.RefuseFirmware;
    else if (words.Length == 2 && Enum.TryParse<DEVICE>(words[1], out var node) && box.Nodes.ContainsKey(node)) box.Nodes[node].On = words[0] == "on";
}
Thread.Sleep(Timeout.Infinite);
