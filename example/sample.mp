Metapopulation input file (5.0)
Sample
Made for the tests and example
Abundances move east
None in the fourth step

6
10
1
FALSE
0
0
0
0
0
1
0
0
0
0
0
0
0
1
1
1
0
0
0
0
0
0
0
0
1
0
FALSE
0
0
1
1
0
0
0
A,0,2,150,1
B,2,6,100,1
C,6,0,100,1
D,8,4,120,1
Migration
FALSE
Correlation
FALSE
Simulation results 13/12/2026
10 replications
 Mean  StDev Min Max
Pop. ALL
 160 16 128 192
 160 16 128 192
 160 16 128 192
 0 0 0 0
 152.5 15.25 122 183
 130 13 104 156
Pop. 1
 100 10 80 120
 80 8 64 96
 40 4 32 48
 0 0 0 0
 2.5 0.25 2 3
 0 0 0 0
Pop. 2
 60 6 48 72
 50 5 40 60
 40 4 32 48
 0 0 0 0
 20 2 16 24
 10 1 8 12
Pop. 3
 0 0 0 0
 30 3 24 36
 60 6 48 72
 0 0 0 0
 50 5 40 60
 30 3 24 36
Pop. 4
 0 0 0 0
 0 0 0 0
 20 2 16 24
 0 0 0 0
 80 8 64 96
 90 9 72 108
Occupancy
 2
 3
 4
 0
 4
 3
-End of file-
