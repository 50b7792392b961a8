// The APNG library's example: dotnet run --project examples/Apng -- OUT.png A.png B.png [FPS]
using System;
using System.Collections.Generic;
using System.IO;

if (args.Length < 2)
{
    Console.WriteLine("usage: OUT.png A.png [B.png ...] [FPS]");
    return 1;
}
// Everything after the output path counts as an input.
var inputs = new List<string>(args[1..]);
int fps = 10;
// A trailing integer is taken as the frame rate only when another input comes before it, so
// "OUT.png A.png 12" gives one frame at 12 FPS.
if (inputs.Count > 1 && int.TryParse(inputs[^1], out var given))
{
    fps = given;
    inputs.RemoveAt(inputs.Count - 1);
}
var encoder = new APNG.Encoder();
foreach (var input in inputs)
    encoder.AddFrame(File.ReadAllBytes(input));
encoder.FPS = fps;
encoder.Save(args[0]);
Console.WriteLine($"{args[0]}: {inputs.Count} inputs at {encoder.FPS} FPS");
return 0;
