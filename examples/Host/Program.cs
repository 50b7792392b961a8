using System;

// The start of the game: builds the scene, runs its first frame, then follows the commands read
// from stdin until quit or the end of input. The first screen is the world select. Started with
// `tv`, it runs as a TV build.
HostScene.IsTV = Array.IndexOf(args, "tv") >= 0;
HostScene.Build().IsInWorldSelect = true;
HostCommands.Run("frames 1");
string line;
while ((line = Console.ReadLine()) != null && HostCommands.Run(line))
{
}
