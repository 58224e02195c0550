/*
 * Declares a class with no fields and no behaviour beyond a parameterless constructor.
 */
using UnityEngine;

public class ATT_Train 
{
	public ATT_Train() {}


}
