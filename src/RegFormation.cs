using UnityEngine;

// The grid a regiment lines up in.
[System.Serializable]
public class RegFormation
{
	public int nCols;
	public int nRows;
	public int nColSpace;
	public int nRowSpace;

	public RegFormation(int cols, int rows, int colSpace, int rowSpace)
	{
		nCols = cols;
		nRows = rows;
		nColSpace = colSpace;
		nRowSpace = rowSpace;
	}
}
