/*
 * Wraps a native library that keeps metapopulations and centroid series in its own memory, each
 * reached by a string name passed as a null-terminated ANSI string. Most calls load, copy, rename,
 * delete or derive these named objects, returning nothing or a count. For list data, private entry
 * points return one comma-delimited ANSI text. The public wrappers copy that text into a managed
 * string, split it on commas and convert each item. The result is an ArrayList of boxed doubles,
 * uints or strings, in the order the native text lists them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

internal static class RAMASTools
{
	// Various metapopulation related functions

	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern bool MetapopExists([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);
	/// <summary>
	/// The bool that MetapopExists returns is marshalled by default as a 4-byte Win32 BOOL, and the
	/// same holds for CentroidExists below. Every call here names its object by string, so a name
	/// must match the one used when the object was loaded or produced.
	/// </summary>
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void DeleteMetapop([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);
	/// <summary>
	/// LngStartYear is optional, so callers that omit it pass 0 to the native side.
	/// </summary>
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void LoadMetapop([MarshalAs(UnmanagedType.LPStr)] string StgFileName, [MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, uint LngStartYear = 0);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void CopyMetapop([MarshalAs(UnmanagedType.LPStr)] string StgSourceName, [MarshalAs(UnmanagedType.LPStr)] string StgDestinationName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void RenameMetapop([MarshalAs(UnmanagedType.LPStr)] string StgSourceName, [MarshalAs(UnmanagedType.LPStr)] string StgDestinationName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern uint GetNumPatches([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern uint GetNumMetapopYears([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);

	// Various specific centroid functions

	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern bool CentroidExists([MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void DeleteCentroid([MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void CopyCentroid([MarshalAs(UnmanagedType.LPStr)] string StgSourceName, [MarshalAs(UnmanagedType.LPStr)] string StgDestinationName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void RenameCentroid([MarshalAs(UnmanagedType.LPStr)] string StgSourceName, [MarshalAs(UnmanagedType.LPStr)] string StgDestinationName);
	/// <summary>
	/// CleanPatches and the mean, range-shift and smoothing calls below all return void. Nothing
	/// comes back to managed code from them directly. Their output can only be read later through
	/// calls that take the destination name, such as GetCentroidX.
	/// </summary>
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void CleanPatches([MarshalAs(UnmanagedType.LPStr)] string StgSourceName, uint LngThreshold, [MarshalAs(UnmanagedType.LPStr)] string StgDestinationName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetPopulationMeans([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, [MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetPopulationWeightedMeans([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, [MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetSubpopulationMeans([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, [MarshalAs(UnmanagedType.LPStr)] string StgCentroidsName, double DblThreshold, char ChrXorY, bool BlnIncreasing);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetSubpopulationWeightedMeans([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, [MarshalAs(UnmanagedType.LPStr)] string StgCentroidsName, double DblThreshold, char ChrXorY, bool BlnIncreasing);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetRangeCoordsShift([MarshalAs(UnmanagedType.LPStr)] string StgSourceCentroidName, [MarshalAs(UnmanagedType.LPStr)] string StgRangeShiftCoordsName, uint LngBurnIn);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void GetRangeProportionalCoordsShift([MarshalAs(UnmanagedType.LPStr)] string StgSourceMetapopName, [MarshalAs(UnmanagedType.LPStr)] string StgSourceCentroidName, [MarshalAs(UnmanagedType.LPStr)] string StgRangeShiftsCoordsName, uint LngBurnIn);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void MovingAverageSmoothing([MarshalAs(UnmanagedType.LPStr)] string StgSourceCentroidName, [MarshalAs(UnmanagedType.LPStr)] string StgSmoothedCentroidName, uint LngWindowSize);
	[DllImport("RAMASTools.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void ExponentialSmoothing([MarshalAs(UnmanagedType.LPStr)] string StgSourceCentroidName, [MarshalAs(UnmanagedType.LPStr)] string StgSmoothedCentroidName, double DblWeighting);

	// internal enables import/export of data as a comma-delimited string, not as a collection

	[DllImport("RAMASTools.dll", EntryPoint = "GetCentroidXStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetCentroidXStg( [MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	/// <summary>
	/// Each of these private entry points returns a pointer to null-terminated ANSI text holding
	/// comma-separated values. The wrappers below copy it with Marshal.PtrToStringAnsi into a
	/// managed string before any parsing.
	/// </summary>
	[DllImport("RAMASTools.dll", EntryPoint = "GetCentroidYStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetCentroidYStg( [MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", EntryPoint = "GetMetapopYearsStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetMetapopYearsStg([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);
	[DllImport("RAMASTools.dll", EntryPoint = "GetCentroidYearsStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetCentroidYearsStg([MarshalAs(UnmanagedType.LPStr)] string StgCentroidName);
	[DllImport("RAMASTools.dll", EntryPoint = "GetConvexHullAreasStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetConvexHullAreasStg([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);
	[DllImport("RAMASTools.dll", EntryPoint = "GetPatchSizesByYearStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetPatchSizesByYearStg([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName, uint LngYear);
	[DllImport("RAMASTools.dll", EntryPoint = "GetPatchNamesStg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr GetPatchNamesStg([MarshalAs(UnmanagedType.LPStr)] string StgMetapopName);

	// enhanced functions

	public static ArrayList GetCentroidX(string StgCentroidName)
	{
		IntPtr Result = GetCentroidXStg(StgCentroidName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			double X = Convert.ToDouble(SingleItem, CultureInfo.InvariantCulture);
			Collection.Add(X);
		}
		return Collection;
	}

	public static ArrayList GetCentroidY(string StgCentroidName)
	{
		IntPtr Result = GetCentroidYStg(StgCentroidName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		// Same parsing rules as GetCentroidX: comma-separated, parsed with the invariant culture,
		// and one value per centroid year.
		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			double Y = Convert.ToDouble(SingleItem, CultureInfo.InvariantCulture);
			Collection.Add(Y);
		}
		return Collection;
	}

	public static ArrayList GetMetapopYears(string StgMetapopName)
	{
		IntPtr Result = GetMetapopYearsStg(StgMetapopName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			// The overload used here has no culture argument, so each year is parsed with the
			// current culture as a 16-bit unsigned value, and an item above 65535 throws an
			// OverflowException. The value is then widened and boxed as uint, so readers must
			// unbox with (uint), not (int) or (ushort). For example, "1990,1991" becomes [1990u,
			// 1991u].
			uint Year = Convert.ToUInt16(SingleItem);
			Collection.Add(Year);
		}
		return Collection;
	}

	public static ArrayList GetCentroidYears(string StgCentroidName)
	{
		IntPtr Result = GetCentroidYearsStg(StgCentroidName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			// Years are parsed and boxed exactly as in GetMetapopYears. The list therefore holds
			// uint values and has the same 65535 ceiling per item.
			uint Year = Convert.ToUInt16(SingleItem);
			Collection.Add(Year);
		}
		return Collection;
	}

	public static ArrayList GetConvexHullAreas(string StgMetapopName)
	{
		IntPtr Result = GetConvexHullAreasStg(StgMetapopName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			// One boxed double is added per item, keeping the native order. Parsing follows the
			// same invariant-culture rule, so a text such as "12.5,0" gives [12.5, 0.0].
			double Area = Convert.ToDouble(SingleItem, CultureInfo.InvariantCulture);
			Collection.Add(Area);
		}
		return Collection;
	}

	public static ArrayList GetPatchSizesByYear(string StgMetapopName, uint LngYear)
	{
		// LngYear is passed unchanged to the native call, which selects the year. Each returned
		// item becomes one boxed double in the order listed, for example "3,4.5" gives [3.0, 4.5].
		IntPtr Result = GetPatchSizesByYearStg(StgMetapopName, LngYear);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			double Size = Convert.ToDouble(SingleItem, CultureInfo.InvariantCulture);
			Collection.Add(Size);
		}
		return Collection;
	}

	public static ArrayList GetPatchNames(string StgMetapopName)
	{
		IntPtr Result = GetPatchNamesStg(StgMetapopName);
		string Local = Marshal.PtrToStringAnsi(Result);
		ArrayList Collection = new ArrayList();

		foreach (string SingleItem in Local.Split(new char[] { ',' }))
		{
			// Names are kept exactly as split, with no trimming. A space after a comma therefore
			// stays at the start of the next name, and a name that itself contains a comma becomes
			// two entries. An empty text gives a list holding one empty string rather than an
			// empty list.
			Collection.Add(SingleItem);
		}
		return Collection;
	}
}
