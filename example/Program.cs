using System;

// Loads an .mp file under a name with a start year, then prints what the wrappers give back:
// dotnet run --project example -- example/sample.mp 2000
string StgMetapopName = "Sample";
RAMASTools.LoadMetapop(args[0], StgMetapopName, uint.Parse(args[1]));
Console.WriteLine($"{RAMASTools.GetNumPatches(StgMetapopName)} patches, {RAMASTools.GetNumMetapopYears(StgMetapopName)} years");
Console.WriteLine("Patches: " + string.Join(", ", RAMASTools.GetPatchNames(StgMetapopName).ToArray()));
foreach (uint LngYear in RAMASTools.GetMetapopYears(StgMetapopName))
	Console.WriteLine($"{LngYear} sizes: " + string.Join(", ", RAMASTools.GetPatchSizesByYear(StgMetapopName, LngYear).ToArray()));
