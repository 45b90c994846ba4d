using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The wrappers over the native stand-in, on example/sample.mp loaded with the years 2000 to 2005
public class RAMASToolsTests
{
	static readonly string StgSampleFile = Path.Combine(AppContext.BaseDirectory, "sample.mp");

	static void AssertNear(double[] Expected, ArrayList Actual)
	{
		Assert.Equal(Expected.Length, Actual.Count);
		for (int I = 0; I < Expected.Length; I++)
			Assert.Equal(Expected[I], (double)Actual[I], 9);
	}

	static uint[] Years(ArrayList Actual) => Actual.Cast<uint>().ToArray();

	[Fact]
	public void LoadsAndReadsBackAMetapop()
	{
		RAMASTools.LoadMetapop(StgSampleFile, "Load", 2000);
		Assert.True(RAMASTools.MetapopExists("Load"));
		Assert.Equal(4u, RAMASTools.GetNumPatches("Load"));
		Assert.Equal(6u, RAMASTools.GetNumMetapopYears("Load"));
		Assert.Equal(new uint[] { 2000, 2001, 2002, 2003, 2004, 2005 }, Years(RAMASTools.GetMetapopYears("Load")));
		Assert.Equal(new[] { "A", "B", "C", "D" }, RAMASTools.GetPatchNames("Load").Cast<string>());
		AssertNear(new[] { 80.0, 50, 30, 0 }, RAMASTools.GetPatchSizesByYear("Load", 2001));
		RAMASTools.LoadMetapop(StgSampleFile, "Load");
		Assert.Equal(0u, RAMASTools.GetMetapopYears("Load")[0]);
	}

	[Fact]
	public void LoadingAMissingFileHoldsNothing()
	{
		RAMASTools.LoadMetapop("missing.mp", "Missing", 2000);
		Assert.False(RAMASTools.MetapopExists("Missing"));
		Assert.Equal(0u, RAMASTools.GetNumMetapopYears("Missing"));
	}

	[Fact]
	public void CopiesRenamesAndDeletesMetapops()
	{
		RAMASTools.LoadMetapop(StgSampleFile, "Original", 2000);
		RAMASTools.LoadMetapop(StgSampleFile, "Copy", 0);
		RAMASTools.CopyMetapop("Original", "Copy");
		Assert.Equal(2000u, RAMASTools.GetMetapopYears("Copy")[0]);
		RAMASTools.RenameMetapop("Original", "Renamed");
		Assert.False(RAMASTools.MetapopExists("Original"));
		Assert.Equal(4u, RAMASTools.GetNumPatches("Renamed"));
		RAMASTools.DeleteMetapop("Copy");
		Assert.False(RAMASTools.MetapopExists("Copy"));
	}

	[Fact]
	public void ReadsSizesTheSameUnderADecimalCommaCulture()
	{
		CultureInfo Previous = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			RAMASTools.LoadMetapop(StgSampleFile, "Culture", 2000);
			AssertNear(new[] { 2.5, 20, 50, 80 }, RAMASTools.GetPatchSizesByYear("Culture", 2004));
		}
		finally
		{
			CultureInfo.CurrentCulture = Previous;
		}
	}
}
