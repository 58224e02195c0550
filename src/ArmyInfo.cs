/*
 * Holds an army's cavalry, infantry and artillery counts, its map id, its side and a played flag,
 * and computes strength from them. Strength weighs each unit by its constant: artillery 3, cavalry
 * 2, infantry 1. GetArmySize compares that strength with a standard army built from the battle
 * unit counts in the game config. SetArmyStrength builds a regiment trimmed down to a target
 * strength. Data can be loaded from serialization info or from the attributes of the XmlReader's
 * current element.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;


[Serializable]
public class ArmyInfo
{
	public const int ART_STRENGTH = 3;
	public const int CAV_STRENGTH = 2;
	public const int INF_STRENGTH = 1;

	[XmlAttribute]	public int nCav;
	[XmlAttribute]	public int nInf;
	[XmlAttribute]	public int nArt;
	[XmlAttribute]	public int nMapId;
	[XmlAttribute]	public bool bAlreadyPlay;
	[XmlAttribute]	public ARMY_SIDE nSide;

	public ArmyInfo ()
	{}

	public ArmyInfo (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		nCav = (int) info.GetValue ("nCav", typeof(int));
		nInf = (int) info.GetValue ("nInf", typeof(int));
		nArt = (int) info.GetValue ("nArt", typeof(int));
		nMapId = (int) info.GetValue ("nMapId", typeof(int));
		bAlreadyPlay = (bool) info.GetValue ("bAlreadyPlay", typeof(bool));
		nSide = (ARMY_SIDE) (int) info.GetValue ("nSide", typeof(ARMY_SIDE));
	}
	
	public void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		info.AddValue ("nCav", this.nCav);
		info.AddValue ("nInf", this.nInf);
		info.AddValue ("nArt", this.nArt);
		info.AddValue ("nMapId", this.nMapId);
		info.AddValue ("bAlreadyPlay", this.bAlreadyPlay);
		info.AddValue ("nSide", this.nSide);
	}

	public void DebugPrint ()
	{
		Debug.Log ("### nCav : " + this.nCav + " ## nInf : " + this.nInf + " ## nArt : " + this.nArt); //@debug
		Debug.Log ("### nMapId : " + this.nMapId + " ## bAlreadyPlay : " + this.bAlreadyPlay + " ## nSide : " + this.nSide); //@debug
	}
	
	/// <summary>
	/// int.Parse throws if an attribute is absent or not a number; nSide accepts either an enum
	/// name or its numeric string, as Enum.Parse does.
	/// </summary>
	public void ReadDataFromXml (ref XmlReader xr)
	{
		this.nCav = int.Parse (xr.GetAttribute ("nCav"));
		this.nInf = int.Parse (xr.GetAttribute ("nInf"));
		this.nArt = int.Parse (xr.GetAttribute ("nArt"));
		this.nMapId = int.Parse (xr.GetAttribute ("nMapId"));
		this.bAlreadyPlay = Tools.ReadBool (xr.GetAttribute ("bAlreadyPlay"), false);
		this.nSide = (ARMY_SIDE) (int) Enum.Parse (typeof (ARMY_SIDE), xr.GetAttribute ("nSide"));
	}

	/// <summary>
	/// Adds only the unit counts of AI; the map id, side and played flag of this army stay as they
	/// were.
	/// </summary>
	public void MergeArmy (ArmyInfo AI)
	{
		this.nCav += AI.nCav;
		this.nInf += AI.nInf;
		this.nArt += AI.nArt;
	}

	public int GetArmySize ()
	{	
		int nArmyStren = GetArmyStrength ();
		int nStandardArmyStren = GetStandardArmyStrength ();
		// Returns 0, 1 or 2. With a standard strength of 10, an army of 10 gives 9/10 = 0, an army
		// of 11 gives 1, and anything above 20 gives 2. Subtracting 1 puts an exact multiple into
		// the lower size. A standard strength of 0 throws DivideByZeroException.
		return Math.Min (2, (nArmyStren - 1) / nStandardArmyStren);
	}

	public int GetSoldiersCount ()
	{
		return this.nCav + this.nInf + this.nArt;
	}

	public int GetArmyStrength ()
	{
		return this.nCav * ArmyInfo.CAV_STRENGTH
				+ this.nInf * ArmyInfo.INF_STRENGTH
				+ this.nArt * ArmyInfo.ART_STRENGTH;
	}

	public static int GetStandardArmyStrength ()
	{
		GameConfig GC_GameConfig = GameSingleton.Instance.gameConfig;

		return GC_GameConfig.BattleCavUnitsCount * ArmyInfo.CAV_STRENGTH
				+ GC_GameConfig.BattleInfUnitsCount * ArmyInfo.INF_STRENGTH
				+ GC_GameConfig.BattleArtUnitsCount * ArmyInfo.ART_STRENGTH;
	}

	/// <summary>
	/// Returns a copy of the counts reduced by the excess over nStrength, taking artillery first,
	/// then cavalry, then infantry; this army itself is not changed. A target of zero gives an
	/// empty regiment, and a target above the current strength gives the full copy.
	/// </summary>
	public ArmyRegimentInfo SetArmyStrength (int nStrength)
	{
		ArmyRegimentInfo RegimentArmyCurrent;
		RegimentArmyCurrent = new ArmyRegimentInfo ();

		if (nStrength == 0)
		{
			RegimentArmyCurrent.nArt = 0;
			RegimentArmyCurrent.nCav = 0;
			RegimentArmyCurrent.nInf = 0;
			return RegimentArmyCurrent;
		}
		//Init the current local army
		RegimentArmyCurrent.nArt = this.nArt;
		RegimentArmyCurrent.nCav = this.nCav;
		RegimentArmyCurrent.nInf = this.nInf;

		int nArmyStren = GetArmyStrength ();
		int nNewStren = nArmyStren - nStrength;
		int nPreviousNewStren = -1;


		//Est ce que l'armée entiere n'est pas plus faible que la valeur souhaité?
		if (nNewStren < 0)
		{
			return RegimentArmyCurrent;
		}

		while (nNewStren > 0)
		{
			// A pass that removed and broke nothing ends the loop, so a remainder that cannot be
			// met does not spin forever.
			if (nPreviousNewStren == nNewStren)
			{
				break;
			}
			nPreviousNewStren = nNewStren;

			int nNbrArt = Mathf.Min (nNewStren / ArmyInfo.ART_STRENGTH, RegimentArmyCurrent.nArt);
			RegimentArmyCurrent.nArt -= nNbrArt;
			nNewStren -= (nNbrArt * ArmyInfo.ART_STRENGTH);

			if (nNewStren > 0)
			{
				int nNbrCav = Mathf.Min (nNewStren / ArmyInfo.CAV_STRENGTH, RegimentArmyCurrent.nCav);
				RegimentArmyCurrent.nCav -= nNbrCav;
				nNewStren -= (nNbrCav * ArmyInfo.CAV_STRENGTH);
			}
			if (nNewStren > 0)
			{
				int nNbrInf = Mathf.Min (nNewStren / ArmyInfo.INF_STRENGTH, RegimentArmyCurrent.nInf);
				RegimentArmyCurrent.nInf -= nNbrInf;
				nNewStren -= (nNbrInf * ArmyInfo.INF_STRENGTH);
			}

			//reste une division pas exacte
			if (nNewStren > 0)
			{
				//soldat Pour Completer(Combler le trou):1 cav => 2 inf ou 1 arm => 3 inf
				if (RegimentArmyCurrent.nArt > 0)
				{
					// Breaking one unit into infantry of equal weight keeps the strength the same
					// but lets the next pass remove an odd remainder. For example, 1 artillery
					// with a target of 1 leaves 2 to remove, so the artillery becomes 3 infantry
					// and the next pass takes 2, leaving 1 infantry. Resetting nPreviousNewStren
					// stops the loop from ending after this pass.
					--RegimentArmyCurrent.nArt;
					RegimentArmyCurrent.nInf += ArmyInfo.ART_STRENGTH;
					nPreviousNewStren = -1;
				}
				else if (RegimentArmyCurrent.nCav > 0)
				{
					--RegimentArmyCurrent.nCav;
					RegimentArmyCurrent.nInf += ArmyInfo.CAV_STRENGTH;
					nPreviousNewStren = -1;
				}
			}
		}
		
		return RegimentArmyCurrent ;
	}

	public ArmyInfo GetClone ()
	{
		ArmyInfo AI_Clone = new ArmyInfo ();
		AI_Clone.nCav = this.nCav;
		AI_Clone.nInf = this.nInf;
		AI_Clone.nArt = this.nArt;
		AI_Clone.nMapId =  this.nMapId;
		AI_Clone.bAlreadyPlay = this.bAlreadyPlay;
		AI_Clone.nSide = this.nSide ;
		return AI_Clone;
	}
}
