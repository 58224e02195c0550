/*
 * Holds the audio volumes, the selected profile index and the full-screen flag. The parameterless
 * constructor sets the defaults, and a matching pair of members reads and writes the values by
 * string key.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;


[Serializable]
public class OptionsInfo  {
	
	[XmlAttribute]	public float fMusicVolume;
	[XmlAttribute]	public float fSfxVolume;
	[XmlAttribute]	public int nSelectedProfile;
	[XmlAttribute]	public bool bFullScreen;
	
	public OptionsInfo()
	{
		fMusicVolume = 0.5f;
		fSfxVolume = 0.5f;
		nSelectedProfile = 0;
		bFullScreen = true;
	}
	
	public OptionsInfo (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		fMusicVolume = (float) info.GetValue ("MusicVolume", typeof(float));
		fSfxVolume = (float) info.GetValue ("SfxVolume", typeof(float));
		// The key is SelectedProfil in both directions; changing it on only one side stops saved
		// values from loading.
		nSelectedProfile = (int) info.GetValue ("SelectedProfil", typeof(int));
		bFullScreen = (bool) info.GetValue ("FullScreen", typeof(bool));		
	}
	
	public void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		info.AddValue("MusicVolume", fMusicVolume);
		info.AddValue("SfxVolume", fSfxVolume);
		info.AddValue("SelectedProfil", nSelectedProfile);
		info.AddValue("FullScreen", bFullScreen);
	}
}
