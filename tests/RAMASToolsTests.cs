/*
 * Runs the load, centroid, shift, smoothing and hull functions on sample.mp, which is loaded with
 * the start year 2000. The static constructor loads "Sample" and builds the "Mean" and "West"
 * centroids once, and several tests read them. Every test reads and writes one shared table of
 * names, so each test uses its own new names to stay clear of the others.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using Xunit;
using static RAMASTools;

// The wrappers over the stand-in, on example/sample.mp with the years 2000 to 2005
public class RAMASToolsTests
{
	// 2003 has no occupied patch, so centroids leave it out
	static readonly uint[] CentroidYears = { 2000, 2001, 2002, 2004, 2005 }, ShiftYears = { 2001, 2002, 2004, 2005 };

	static RAMASToolsTests()
	{
		LoadMetapop("sample.mp", "Sample", 2000);
		GetPopulationMeans("Sample", "Mean");
		GetSubpopulationMeans("Sample", "West", 0.5, 'X', true);
	}

	/// <summary>
	/// Checks the count first, so a missing year fails as a length mismatch instead of as an index
	/// error, and then compares each value to 9 decimal places.
	/// </summary>
	static void AssertNear(double[] Expected, ArrayList Actual)
	{
		Assert.Equal(Expected.Length, Actual.Count);
		for (int I = 0; I < Expected.Length; I++)
			Assert.Equal(Expected[I], (double)Actual[I], 9);
	}

	static void AssertCentroid(string StgCentroidName, uint[] ExpectedYears, double[] ExpectedX, double[] ExpectedY)
	{
		Assert.Equal(ExpectedYears, GetCentroidYears(StgCentroidName).Cast<uint>());
		AssertNear(ExpectedX, GetCentroidX(StgCentroidName));
		AssertNear(ExpectedY, GetCentroidY(StgCentroidName));
	}

	[Fact]
	public void LoadsAndReadsBackAMetapop()
	{
		Assert.True(MetapopExists("Sample"));
		Assert.Equal(4u, GetNumPatches("Sample"));
		Assert.Equal(6u, GetNumMetapopYears("Sample"));
		Assert.Equal(new uint[] { 2000, 2001, 2002, 2003, 2004, 2005 }, GetMetapopYears("Sample").Cast<uint>());
		Assert.Equal(new[] { "A", "B", "C", "D" }, GetPatchNames("Sample").Cast<string>());
		AssertNear(new[] { 80.0, 50, 30, 0 }, GetPatchSizesByYear("Sample", 2001));
		LoadMetapop("sample.mp", "NoStartYear");
		// With no start year given, the years are counted from 0.
		Assert.Equal(0u, GetMetapopYears("NoStartYear")[0]);
		// A file that is not there leaves no metapop behind and raises no exception.
		LoadMetapop("missing.mp", "Missing", 2000);
		Assert.False(MetapopExists("Missing"));
	}

	[Fact]
	public void CopiesRenamesAndDeletesMetapops()
	{
		LoadMetapop("sample.mp", "Original", 2000);
		LoadMetapop("sample.mp", "Copy", 0);
		// Copying onto an existing name replaces it, so "Copy" takes "Original"'s start year of
		// 2000 in place of 0.
		CopyMetapop("Original", "Copy");
		Assert.Equal(2000u, GetMetapopYears("Copy")[0]);
		RenameMetapop("Original", "Renamed");
		Assert.False(MetapopExists("Original"));
		Assert.Equal(4u, GetNumPatches("Renamed"));
		DeleteMetapop("Copy");
		Assert.False(MetapopExists("Copy"));
	}

	[Fact]
	public void ReadsNumbersTheSameUnderADecimalCommaCulture()
	{
		CultureInfo Previous = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// The 2.5 must still read as 2.5 when the culture uses a decimal comma.
			AssertNear(new[] { 2.5, 20, 50, 80 }, GetPatchSizesByYear("Sample", 2004));
			Assert.Equal(8 / 3.0, (double)GetCentroidX("Mean")[1], 9);
		}
		finally
		{
			CultureInfo.CurrentCulture = Previous;
		}
	}

	[Fact]
	public void FindsUnweightedAndWeightedMeans()
	{
		AssertCentroid("Mean", CentroidYears, new[] { 1, 8 / 3.0, 4, 4, 16 / 3.0 }, new[] { 4, 8 / 3.0, 3, 3, 10 / 3.0 });
		GetPopulationWeightedMeans("Sample", "Weighted");
		AssertCentroid("Weighted", CentroidYears, new[] { 0.75, 1.75, 3.75, 980 / 152.5, 920 / 130.0 }, new[] { 3.5, 2.875, 2.5, 445 / 152.5, 420 / 130.0 });
	}

	[Fact]
	public void FindsMarginMeansInIncreasingAndDecreasingOrder()
	{
		AssertCentroid("West", CentroidYears, new[] { 0.0, 1, 1, 1, 4 }, new[] { 2.0, 4, 4, 4, 3 });
		GetSubpopulationMeans("Sample", "North", 0.5, 'Y', false);
		AssertCentroid("North", CentroidYears, new[] { 2.0, 1, 5, 5, 5 }, new[] { 6.0, 4, 5, 5, 5 });
		GetSubpopulationWeightedMeans("Sample", "WestWeighted", 0.5, 'x', true);
		Assert.Equal(100 / 130.0, (double)GetCentroidX("WestWeighted")[1], 9);
	}

	[Fact]
	public void CleanedPatchNoLongerMovesTheCentroid()
	{
		CleanPatches("Sample", 5, "Cleaned");
		GetPopulationMeans("Cleaned", "CleanedMean");
		// With 5 as the threshold, index 3 (2004) becomes 16/3, where "Mean" has 4.
		Assert.Equal(16 / 3.0, (double)GetCentroidX("CleanedMean")[3], 9);
	}

	[Fact]
	public void CopiesRenamesAndDeletesCentroids()
	{
		CopyCentroid("West", "First");
		CopyCentroid("Mean", "Second");
		// Renaming onto an existing name replaces it, so "Second" holds West's X of 4 at index 4,
		// not Mean's 16/3.
		RenameCentroid("First", "Second");
		Assert.False(CentroidExists("First"));
		Assert.Equal(4.0, GetCentroidX("Second")[4]);
		DeleteCentroid("Second");
		Assert.False(CentroidExists("Second"));
	}

	[Fact]
	public void ShiftsACentroidWithAndWithoutABurnIn()
	{
		GetRangeCoordsShift("Mean", "Shift", 0);
		// Each shift is the change between one centroid year and the next one present. For X, 2000
		// to 2001 gives 8/3 - 1 = 5/3, and 2002 to 2004 gives 4 - 4 = 0 because 2003 is skipped.
		AssertCentroid("Shift", ShiftYears, new[] { 5 / 3.0, 4 / 3.0, 0, 4 / 3.0 }, new[] { -4 / 3.0, 1 / 3.0, 0, 1 / 3.0 });
		GetRangeCoordsShift("Mean", "ShiftAfterBurnIn", 2);
		// A burn-in of 2 drops the first two shift years, 2001 and 2002.
		Assert.Equal(new uint[] { 2004, 2005 }, GetCentroidYears("ShiftAfterBurnIn").Cast<uint>());
	}

	[Fact]
	public void ShiftsAMarginInProportionToItsDistanceFromTheMean()
	{
		GetRangeProportionalCoordsShift("Sample", "West", "ProportionalShift", 0);
		AssertCentroid("ProportionalShift", ShiftYears, new[] { 1.0, 0, 0, 1 }, new[] { 1.0, 0, 0, -1 });
	}

	[Fact]
	public void SmoothsACentroid()
	{
		MovingAverageSmoothing("Mean", "MovingAverage", 2);
		// A window of 2 averages each year with the year before it. For X, the first value is (1 +
		// 8/3) / 2 = 11/6, given for 2001.
		AssertCentroid("MovingAverage", ShiftYears, new[] { 11 / 6.0, 10 / 3.0, 4, 14 / 3.0 }, new[] { 10 / 3.0, 17 / 6.0, 3, 19 / 6.0 });
		ExponentialSmoothing("Mean", "Exponential", 0.5);
		// With a factor of 0.5, each value is half the new mean plus half the previous smoothed
		// value. For X, this starts at 1, then (8/3 + 1) / 2 = 11/6, then (4 + 11/6) / 2 = 35/12.
		AssertCentroid("Exponential", CentroidYears, new[] { 1, 11 / 6.0, 35 / 12.0, 83 / 24.0, 211 / 48.0 }, new[] { 4, 10 / 3.0, 19 / 6.0, 37 / 12.0, 77 / 24.0 });
	}

	[Fact]
	public void FindsConvexHullAreasOfTheOccupiedPatches()
	{
		// Under three occupied patches in 2000 and 2003
		AssertNear(new[] { 0.0, 14, 28, 0, 28, 14 }, GetConvexHullAreas("Sample"));
	}
}
