// Stand-in for the native RAMASTools.dll, which can't be had here: the entry points that
// src/RAMASTools.cs declares, a bool crossing as a 4-byte int and a char as one byte.
#include <algorithm>
#include <array>
#include <charconv>
#include <cmath>
#include <fstream>
#include <map>
#include <sstream>
#include <string>
#include <vector>

using namespace std;

typedef array<double, 2> Point;
typedef array<double, 3> Entry; // year, X, Y
typedef vector<Entry> Centroid;

struct Metapop
{
	string PatchNames; // comma-separated
	vector<Point> Locations;
	vector<double> Years;
	vector<vector<double>> Sizes; // one row a year, one abundance a patch
};

static map<string, Metapop> Metapops;
static map<string, Centroid> Centroids;
static string Buffer; // kept and reused by every *Stg entry point

template <class T> static T* Find(map<string, T>& Set, const char* StgName)
{
	auto Found = Set.find(StgName);
	return Found == Set.end() ? nullptr : &Found->second;
}

// What a name holds, or an empty value
template <class T> static T& Held(map<string, T>& Set, const char* StgName)
{
	static T None;
	T* Found = Find(Set, StgName);
	return Found ? *Found : None;
}

template <class T> static void Copy(map<string, T>& Set, const char* StgSourceName, const char* StgDestinationName, bool BlnDropSource)
{
	T* Source = Find(Set, StgSourceName);
	if (!Source)
		return;
	T Value = *Source;
	if (BlnDropSource)
		Set.erase(StgSourceName);
	Set[StgDestinationName] = Value;
}

// Shortest round-trip texts, with '.' whatever the locale
static const char* List(const vector<double>& Values)
{
	Buffer.clear();
	for (double Value : Values)
	{
		char Chars[32];
		Buffer += (Buffer.empty() ? "" : ",") + string(Chars, to_chars(Chars, Chars + sizeof Chars, Value).ptr);
	}
	return Buffer.c_str();
}

static const char* Column(const char* StgCentroidName, size_t Index)
{
	vector<double> Values;
	for (Entry& Item : Held(Centroids, StgCentroidName))
		Values.push_back(Item[Index]);
	return List(Values);
}

// First number of a text
static double Number(const string& StgText)
{
	double Value = 0;
	istringstream(StgText) >> Value;
	return Value;
}

// A year's patches with an abundance above 0
static vector<size_t> Occupied(const Metapop& Source, size_t Step)
{
	vector<size_t> Patches;
	for (size_t Patch = 0; Patch < Source.Locations.size(); Patch++)
		if (Source.Sizes[Step][Patch] > 0)
			Patches.push_back(Patch);
	return Patches;
}

// Each year's centroid of the first ceil(DblThreshold x number occupied), at least one, of its
// occupied patches ordered along one axis; years with none are left out
static Centroid Means(const Metapop& Source, bool BlnWeighted, double DblThreshold = 1, char ChrXorY = 'X', bool BlnIncreasing = true)
{
	size_t Axis = ChrXorY == 'X' || ChrXorY == 'x' ? 0 : 1;
	Centroid Result;
	for (size_t Step = 0; Step < Source.Years.size(); Step++)
	{
		vector<size_t> Patches = Occupied(Source, Step);
		if (Patches.empty())
			continue;
		auto Along = [&](size_t Patch) { return (BlnIncreasing ? 1 : -1) * Source.Locations[Patch][Axis]; };
		stable_sort(Patches.begin(), Patches.end(), [&](size_t A, size_t B) { return Along(A) < Along(B); });
		Patches.resize(min<double>(Patches.size(), max(1.0, ceil(DblThreshold * Patches.size()))));
		Entry Sums = {};
		for (size_t Patch : Patches)
		{
			double Weight = BlnWeighted ? Source.Sizes[Step][Patch] : 1;
			Sums[0] += Weight;
			Sums[1] += Weight * Source.Locations[Patch][0];
			Sums[2] += Weight * Source.Locations[Patch][1];
		}
		Result.push_back({ Source.Years[Step], Sums[1] / Sums[0], Sums[2] / Sums[0] });
	}
	return Result;
}

static void StoreMeans(const char* StgMetapopName, const char* StgCentroidName, bool BlnWeighted, double DblThreshold = 1, char ChrXorY = 'X', bool BlnIncreasing = true)
{
	if (Metapop* Source = Find(Metapops, StgMetapopName))
		Centroids[StgCentroidName] = Means(*Source, BlnWeighted, DblThreshold, ChrXorY, BlnIncreasing);
}

// Each change after the burn-in; with a metapopulation, over the previous entry's distance from the mean
static void Shift(const char* StgMetapopName, const char* StgSourceCentroidName, const char* StgDestinationName, unsigned LngBurnIn)
{
	Centroid* Source = Find(Centroids, StgSourceCentroidName);
	Metapop* Population = StgMetapopName ? Find(Metapops, StgMetapopName) : nullptr;
	if (!Source || (StgMetapopName && !Population))
		return;
	Centroid Mean = Population ? Means(*Population, false) : Centroid(), Result;
	for (size_t I = (size_t)LngBurnIn + 1; I < Source->size(); I++)
	{
		Entry Previous = (*Source)[I - 1], Change = (*Source)[I];
		auto Found = find_if(Mean.begin(), Mean.end(), [&](Entry& Item) { return Item[0] == Previous[0]; });
		for (size_t Axis = 1; Axis < 3; Axis++)
		{
			Change[Axis] -= Previous[Axis];
			if (Population)
			{
				double Distance = Found == Mean.end() ? 0 : fabs(Previous[Axis] - (*Found)[Axis]);
				Change[Axis] = Distance == 0 ? 0 : Change[Axis] / Distance;
			}
		}
		Result.push_back(Change);
	}
	Centroids[StgDestinationName] = Result;
}

static double Cross(const Point& O, const Point& A, const Point& B)
{
	return (A[0] - O[0]) * (B[1] - O[1]) - (A[1] - O[1]) * (B[0] - O[0]);
}

// Convex hull by the monotone chain, then its area by the shoelace formula
static double HullArea(vector<Point> Points)
{
	if (Points.size() < 3)
		return 0;
	sort(Points.begin(), Points.end());
	size_t N = Points.size(), K = 0;
	vector<Point> Hull(2 * N);
	// The lower chain, left to right, then the upper one back
	for (size_t I = 0, Lower = 2; I < 2 * N - 1; I++)
	{
		if (I == N)
			Lower = K + 1;
		const Point& Next = Points[I < N ? I : 2 * N - 2 - I];
		while (K >= Lower && Cross(Hull[K - 2], Hull[K - 1], Next) <= 0)
			K--;
		Hull[K++] = Next;
	}
	double Area = 0;
	for (size_t I = 0; I + 1 < K; I++)
		Area += Hull[I][0] * Hull[I + 1][1] - Hull[I + 1][0] * Hull[I][1];
	return fabs(Area) / 2;
}

extern "C"
{
	int MetapopExists(const char* StgMetapopName)
	{
		return Metapops.count(StgMetapopName);
	}

	void DeleteMetapop(const char* StgMetapopName)
	{
		Metapops.erase(StgMetapopName);
	}

	void LoadMetapop(const char* StgFileName, const char* StgMetapopName, unsigned LngStartYear)
	{
		ifstream File(StgFileName);
		vector<string> Lines;
		for (string Line; getline(File, Line);)
			Lines.push_back(Line.substr(0, Line.find_last_not_of('\r') + 1)); // CR LF or LF
		// Population records from line 45 up to Migration: name, X, Y, ...
		Metapop Loaded;
		size_t I = 44;
		for (; I < Lines.size() && Lines[I] != "Migration"; I++)
		{
			istringstream Record(Lines[I]);
			string Name, X, Y;
			getline(getline(getline(Record, Name, ','), X, ','), Y, ',');
			Loaded.PatchNames += (I > 44 ? "," : "") + Name;
			Loaded.Locations.push_back({ Number(X), Number(Y) });
		}
		while (I < Lines.size() && Lines[I].rfind("Simulation results", 0) != 0)
			I++;
		// Past two lines, block 1 is Pop. ALL, then one a population
		size_t Block = 0, Step = 0;
		for (I += 3; I < Lines.size() && Lines[I] != "Occupancy"; I++)
		{
			if (Lines[I].rfind("Pop.", 0) == 0)
			{
				Block++;
				Step = 0;
			}
			else if (Block == 1)
			{
				Loaded.Years.push_back(LngStartYear + Loaded.Years.size());
				Loaded.Sizes.emplace_back(Loaded.Locations.size());
			}
			else if (Block > 1 && Block - 2 < Loaded.Locations.size() && Step < Loaded.Sizes.size())
				Loaded.Sizes[Step++][Block - 2] = Number(Lines[I]);
		}
		if (!Loaded.Years.empty())
			Metapops[StgMetapopName] = Loaded;
	}

	void CopyMetapop(const char* StgSourceName, const char* StgDestinationName)
	{
		Copy(Metapops, StgSourceName, StgDestinationName, false);
	}

	void RenameMetapop(const char* StgSourceName, const char* StgDestinationName)
	{
		Copy(Metapops, StgSourceName, StgDestinationName, true);
	}

	unsigned GetNumPatches(const char* StgMetapopName)
	{
		return Held(Metapops, StgMetapopName).Locations.size();
	}

	unsigned GetNumMetapopYears(const char* StgMetapopName)
	{
		return Held(Metapops, StgMetapopName).Years.size();
	}

	int CentroidExists(const char* StgCentroidName)
	{
		return Centroids.count(StgCentroidName);
	}

	void DeleteCentroid(const char* StgCentroidName)
	{
		Centroids.erase(StgCentroidName);
	}

	void CopyCentroid(const char* StgSourceName, const char* StgDestinationName)
	{
		Copy(Centroids, StgSourceName, StgDestinationName, false);
	}

	void RenameCentroid(const char* StgSourceName, const char* StgDestinationName)
	{
		Copy(Centroids, StgSourceName, StgDestinationName, true);
	}

	void CleanPatches(const char* StgSourceName, unsigned LngThreshold, const char* StgDestinationName)
	{
		Metapop* Source = Find(Metapops, StgSourceName);
		if (!Source)
			return;
		Metapop Cleaned = *Source;
		for (vector<double>& Sizes : Cleaned.Sizes)
			for (double& Size : Sizes)
				if (Size < LngThreshold)
					Size = 0;
		Metapops[StgDestinationName] = Cleaned;
	}

	void GetPopulationMeans(const char* StgMetapopName, const char* StgCentroidName)
	{
		StoreMeans(StgMetapopName, StgCentroidName, false);
	}

	void GetPopulationWeightedMeans(const char* StgMetapopName, const char* StgCentroidName)
	{
		StoreMeans(StgMetapopName, StgCentroidName, true);
	}

	void GetSubpopulationMeans(const char* StgMetapopName, const char* StgCentroidsName, double DblThreshold, char ChrXorY, int BlnIncreasing)
	{
		StoreMeans(StgMetapopName, StgCentroidsName, false, DblThreshold, ChrXorY, BlnIncreasing);
	}

	void GetSubpopulationWeightedMeans(const char* StgMetapopName, const char* StgCentroidsName, double DblThreshold, char ChrXorY, int BlnIncreasing)
	{
		StoreMeans(StgMetapopName, StgCentroidsName, true, DblThreshold, ChrXorY, BlnIncreasing);
	}

	void GetRangeCoordsShift(const char* StgSourceCentroidName, const char* StgRangeShiftCoordsName, unsigned LngBurnIn)
	{
		Shift(nullptr, StgSourceCentroidName, StgRangeShiftCoordsName, LngBurnIn);
	}

	void GetRangeProportionalCoordsShift(const char* StgSourceMetapopName, const char* StgSourceCentroidName, const char* StgRangeShiftsCoordsName, unsigned LngBurnIn)
	{
		Shift(StgSourceMetapopName, StgSourceCentroidName, StgRangeShiftsCoordsName, LngBurnIn);
	}

	// Entry i is the mean of entries i - LngWindowSize + 1 to i
	void MovingAverageSmoothing(const char* StgSourceCentroidName, const char* StgSmoothedCentroidName, unsigned LngWindowSize)
	{
		Centroid* Source = Find(Centroids, StgSourceCentroidName);
		if (!Source)
			return;
		size_t Window = max(LngWindowSize, 1u);
		Centroid Result;
		for (size_t I = Window - 1; I < Source->size(); I++)
		{
			Entry Mean = { (*Source)[I][0], 0, 0 };
			for (size_t J = I + 1 - Window; J <= I; J++)
				for (size_t Axis = 1; Axis < 3; Axis++)
					Mean[Axis] += (*Source)[J][Axis] / Window;
			Result.push_back(Mean);
		}
		Centroids[StgSmoothedCentroidName] = Result;
	}

	void ExponentialSmoothing(const char* StgSourceCentroidName, const char* StgSmoothedCentroidName, double DblWeighting)
	{
		Centroid* Source = Find(Centroids, StgSourceCentroidName);
		if (!Source)
			return;
		Centroid Result = *Source;
		for (size_t I = 1; I < Result.size(); I++)
			for (size_t Axis = 1; Axis < 3; Axis++)
				Result[I][Axis] = DblWeighting * Result[I][Axis] + (1 - DblWeighting) * Result[I - 1][Axis];
		Centroids[StgSmoothedCentroidName] = Result;
	}

	const char* GetCentroidXStg(const char* StgCentroidName)
	{
		return Column(StgCentroidName, 1);
	}

	const char* GetCentroidYStg(const char* StgCentroidName)
	{
		return Column(StgCentroidName, 2);
	}

	const char* GetMetapopYearsStg(const char* StgMetapopName)
	{
		return List(Held(Metapops, StgMetapopName).Years);
	}

	const char* GetCentroidYearsStg(const char* StgCentroidName)
	{
		return Column(StgCentroidName, 0);
	}

	const char* GetConvexHullAreasStg(const char* StgMetapopName)
	{
		Metapop& Source = Held(Metapops, StgMetapopName);
		vector<double> Areas;
		for (size_t Step = 0; Step < Source.Years.size(); Step++)
		{
			vector<Point> Points;
			for (size_t Patch : Occupied(Source, Step))
				Points.push_back(Source.Locations[Patch]);
			Areas.push_back(HullArea(Points));
		}
		return List(Areas);
	}

	const char* GetPatchSizesByYearStg(const char* StgMetapopName, unsigned LngYear)
	{
		Metapop& Source = Held(Metapops, StgMetapopName);
		vector<double> Sizes;
		for (size_t Step = 0; Step < Source.Years.size(); Step++)
			if (Source.Years[Step] == LngYear)
				Sizes = Source.Sizes[Step];
		return List(Sizes);
	}

	const char* GetPatchNamesStg(const char* StgMetapopName)
	{
		Buffer = Held(Metapops, StgMetapopName).PatchNames;
		return Buffer.c_str();
	}
}
