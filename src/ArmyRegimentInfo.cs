// The unit counts of one army: what a battle keeps of it, what a map popup shows of it.
public struct ArmyRegimentInfo
{
	public int nInf;
	public int nCav;
	public int nArt;
}
