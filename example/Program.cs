/*
 * Loads the metapopulation file named by the first argument, using the second argument as the
 * start year, and prints its patch count, year count, patch names and the patch sizes for each
 * year. It then derives centroids, each stored under a name, and later steps look them up by that
 * name. Because "Shift" is built from "West", and both smoothings read "Shift", these calls must
 * run in the order shown.
 */
using System;
using System.Collections;
using static RAMASTools;

// Loads an .mp file with a start year and prints what the wrappers give for it
string StgMetapopName = "Sample";
// uint.Parse throws if the second argument is missing, negative or not a number.
LoadMetapop(args[0], StgMetapopName, uint.Parse(args[1]));
Console.WriteLine($"{GetNumPatches(StgMetapopName)} patches, {GetNumMetapopYears(StgMetapopName)} years: " + string.Join(", ", GetPatchNames(StgMetapopName).ToArray()));
foreach (uint LngYear in GetMetapopYears(StgMetapopName))
	Console.WriteLine($"{LngYear} sizes: " + string.Join(", ", GetPatchSizesByYear(StgMetapopName, LngYear).ToArray()));
GetPopulationWeightedMeans(StgMetapopName, "Weighted");
GetSubpopulationMeans(StgMetapopName, "West", 0.5, 'X', true);
GetRangeCoordsShift("West", "Shift", 0);
MovingAverageSmoothing("Shift", "Average", 2);
ExponentialSmoothing("Shift", "Exponential", 0.5);
// The centroid name list must match the names created above, or these lookups read centroids that
// were never built.
foreach (string StgCentroidName in new[] { "Weighted", "West", "Shift", "Average", "Exponential" })
{
	ArrayList Years = GetCentroidYears(StgCentroidName), X = GetCentroidX(StgCentroidName), Y = GetCentroidY(StgCentroidName);
	for (int I = 0; I < Years.Count; I++)
		Console.WriteLine($"{StgCentroidName} {Years[I]}: {X[I]}, {Y[I]}");
}
Console.WriteLine("Convex hull areas: " + string.Join(", ", GetConvexHullAreas(StgMetapopName).ToArray()));
