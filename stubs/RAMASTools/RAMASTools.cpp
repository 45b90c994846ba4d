// Stand-in for the native RAMASTools.dll, which can't be had here. It loads .mp files and holds
// metapopulations and centroids by name, behind the cdecl entry points that src/RAMASTools.cs
// declares: a bool crosses as a 4-byte int, a char as one byte.
#include <algorithm>
#include <charconv>
#include <cmath>
#include <fstream>
#include <map>
#include <string>
#include <vector>

using namespace std;

struct Metapop
{
	vector<string> PatchNames;
	vector<double> X, Y;
	vector<unsigned> Years;
	vector<vector<double>> Sizes; // one row a year, one abundance a patch
};

struct Centroid
{
	vector<unsigned> Years;
	vector<double> X, Y;
};

static map<string, Metapop> Metapops;
static map<string, Centroid> Centroids;
static string Buffer; // kept and reused by every *Stg entry point

template <class T> static T* Find(map<string, T>& Set, const char* StgName)
{
	auto Found = Set.find(StgName);
	return Found == Set.end() ? nullptr : &Found->second;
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

static string Text(const string& StgValue)
{
	return StgValue;
}

static string Text(unsigned LngValue)
{
	return to_string(LngValue);
}

// Shortest text that reads back to the same double, with '.' whatever the locale
static string Text(double DblValue)
{
	char Chars[32];
	return string(Chars, to_chars(Chars, Chars + sizeof Chars, DblValue).ptr);
}

template <class T> static const char* List(const vector<T>& Values)
{
	Buffer.clear();
	for (size_t I = 0; I < Values.size(); I++)
		Buffer += (I ? "," : "") + Text(Values[I]);
	return Buffer.c_str();
}

// First number of a line, leading spaces passed over; 0 if there is none
static double Number(const string& StgLine)
{
	size_t Start = min(StgLine.find_first_not_of(' '), StgLine.size());
	double Value = 0;
	from_chars(StgLine.data() + Start, StgLine.data() + StgLine.size(), Value);
	return Value;
}

static vector<string> Split(const string& StgLine)
{
	vector<string> Fields(1);
	for (char Chr : StgLine)
		if (Chr == ',')
			Fields.emplace_back();
		else
			Fields.back() += Chr;
	Fields.resize(max<size_t>(Fields.size(), 3));
	return Fields;
}

extern "C"
{
	// Various metapopulation related functions

	int MetapopExists(const char* StgMetapopName)
	{
		return Find(Metapops, StgMetapopName) != nullptr;
	}

	void DeleteMetapop(const char* StgMetapopName)
	{
		Metapops.erase(StgMetapopName);
	}

	void LoadMetapop(const char* StgFileName, const char* StgMetapopName, unsigned LngStartYear)
	{
		ifstream File(StgFileName);
		vector<string> Lines;
		string Line;
		while (getline(File, Line))
		{
			if (!Line.empty() && Line.back() == '\r')
				Line.pop_back();
			Lines.push_back(Line);
		}
		// Population records: from line 45 up to the line Migration
		Metapop Loaded;
		size_t I = 44;
		for (; I < Lines.size() && Lines[I] != "Migration"; I++)
		{
			vector<string> Fields = Split(Lines[I]);
			Loaded.PatchNames.push_back(Fields[0]);
			Loaded.X.push_back(Number(Fields[1]));
			Loaded.Y.push_back(Number(Fields[2]));
		}
		while (I < Lines.size() && Lines[I].rfind("Simulation results", 0) != 0)
			I++;
		// Past the replications and the header: block 1 is Pop. ALL, block 2 on one a population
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
				Loaded.Sizes.emplace_back(Loaded.PatchNames.size());
			}
			else if (Block > 1 && Block - 2 < Loaded.PatchNames.size() && Step < Loaded.Sizes.size())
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
		Metapop* Source = Find(Metapops, StgMetapopName);
		return Source ? Source->PatchNames.size() : 0;
	}

	unsigned GetNumMetapopYears(const char* StgMetapopName)
	{
		Metapop* Source = Find(Metapops, StgMetapopName);
		return Source ? Source->Years.size() : 0;
	}

	const char* GetMetapopYearsStg(const char* StgMetapopName)
	{
		Metapop* Source = Find(Metapops, StgMetapopName);
		return List(Source ? Source->Years : vector<unsigned>());
	}

	const char* GetPatchNamesStg(const char* StgMetapopName)
	{
		Metapop* Source = Find(Metapops, StgMetapopName);
		return List(Source ? Source->PatchNames : vector<string>());
	}

	const char* GetPatchSizesByYearStg(const char* StgMetapopName, unsigned LngYear)
	{
		Metapop* Source = Find(Metapops, StgMetapopName);
		vector<double> Sizes;
		for (size_t Step = 0; Source && Step < Source->Years.size(); Step++)
			if (Source->Years[Step] == LngYear)
				Sizes = Source->Sizes[Step];
		return List(Sizes);
	}
}
