/*
 * Ad banner interface whose methods all have empty bodies, so calls from the tempo popup have no
 * effect.
 */
using UnityEngine;

public class Lorledor_AdManager
{
	public enum Ad_Type 
	{
		AdMob = 0,
		IAd,
		Count
	};
	
	public static void init()
	{
	}
	
	public static void end()
	{
	}
	
	public static void createAlternateBanner(bool bBottom)
	{
	}
	
	public static void createBanner(Ad_Type type, bool bBottom)
	{
	}
	
	public static void destroyBanner()
	{
	}
}
