/*
 * Checks that makeArgsData splits each stored code into a thousands part and a remainder, indexed
 * [x, y] from cell y*7 + x for roads or y*8 + x for buildings, and that it leaves -1 for empty,
 * blank or missing cells.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
	[Fact]
	public void MakeArgsDataReadsTheStoredLayout()
	{
		string[] r = new string[49], o = new string[64];
		for (int i = 0; i < 49; i++) r[i] = "-1";
		for (int i = 0; i < 64; i++) o[i] = "-1";
		r[3 * 7 + 2] = "3001";	// x=2, y=3: cross, turned once
		r[48] = "1002";
		r[10] = "";	// blank cell
		o[5 * 8 + 4] = "8005";
		AndroidInfo.makeArgsData(out int[,] road, out int[,] turn, out int[,] obj, string.Join(",", r) + ",", string.Join(",", o) + ",");
		Assert.Equal(3, road[2, 3]);
		Assert.Equal(1, turn[2, 3]);
		Assert.Equal(1, road[6, 6]);
		Assert.Equal(2, turn[6, 6]);
		Assert.Equal(-1, road[3, 1]);
		Assert.Equal(-1, turn[0, 0]);
		Assert.Equal(8005, obj[4, 5]);
		Assert.Equal(-1, obj[0, 0]);

		AndroidInfo.makeArgsData(out road, out turn, out obj, string.Empty, string.Empty);
		Assert.Equal(-1, road[0, 0]);
		Assert.Equal(-1, obj[7, 7]);
	}
}
