/*
 * Saves a SaveData object to a per-application file under the user's application-data folder using
 * BinaryFormatter, and reads it back. The Save and Load overloads either build the path from the
 * app name in GameSingleton's settings or take an explicit path. Load also upgrades older saves in
 * place: it resizes the map array to SaveData.PROFIL_COUNT and gives missing or zero fields of
 * each MapInfo default values, so callers can rely on those fields being set.
 */
using System;
using System.IO;
using System.Text;

using System.Xml.Serialization;     //For XmlSerializer
using System.Runtime.Serialization.Formatters.Binary;   //For BinaryFormatter
using Common.Log;

using UnityEngine;

public class SaveLoad {

    /// <summary>
    /// This path is fixed to the NorthVsSouth app name, while the methods below build their paths
    /// through GetCurrentFilePath.
    /// </summary>
    public static string currentFilePath = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) +"/Tallaria/NorthVsSouth" + "/SavedData.cjc";

    public static string GetCurrentFilePath() {
        return GetCurrentFilePath( GameSingleton.Instance.m_GameSetting.sAppName );
    }

    public static string GetCurrentFilePath(string AppName) {
        return Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) +"/Tallaria/"+ AppName + "/SavedData.cjc";
			
    }

    public static void Save(SaveData data) {
        Save(data, SaveLoad.GetCurrentFilePath());
    }

    public static void Save(SaveData data, string filePath) {
        // CreateFolder builds the folder path from the GameSingleton app name, not from filePath.
        if( !File.Exists( filePath ) ) {
            CreateFolder();
        }
        using Stream saveFileStream = File.Open (filePath, FileMode.Create);
        BinaryFormatter binaryFormatter = new BinaryFormatter (); 
        binaryFormatter.Binder = new VersionDeserializationBinder(); 
        binaryFormatter.Serialize (saveFileStream, data); 
        saveFileStream.Close ();
    }

    public static SaveData Load( ){
        return Load(SaveLoad.GetCurrentFilePath());
    }
    
    public static SaveData LoadWithAppName( string appName ){
        return Load(SaveLoad.GetCurrentFilePath(appName));
    }
    
    public static SaveData Load(string filePath) {
        // A missing file yields a fresh default SaveData rather than null.
        SaveData save = new SaveData ();
        if (File.Exists (filePath)) {
            using Stream loadFileStream = File.Open (filePath, FileMode.Open); 
            BinaryFormatter binaryFormatter = new BinaryFormatter (); binaryFormatter.Binder = new VersionDeserializationBinder(); 
            save = (SaveData )binaryFormatter.Deserialize (loadFileStream); 
            // Array.Resize either grows or truncates the array to PROFIL_COUNT, and only newly
            // added slots get a MapInfo. For example, a length of 3 with a count of 5 fills
            // indices 3 and 4.
            if(save.m_MapInfoArray.Length != SaveData.PROFIL_COUNT){
                int iPos = save.m_MapInfoArray.Length;
                Debug.Log("Resize Map Array ");
                Array.Resize<MapInfo>(ref save.m_MapInfoArray, SaveData.PROFIL_COUNT);
                for(int i= iPos; i < SaveData.PROFIL_COUNT; i++){
                    save.m_MapInfoArray[i] = new MapInfo();
                }
            }

            // This loop runs after the resize, so slots added above also go through these checks.
            for(int i = 0; i <  save.m_MapInfoArray.Length; i++){
                if(save.m_MapInfoArray[i].playerInfoArray == null ){
                    Debug.Log("Create Player Info");
                    save.m_MapInfoArray[i].playerInfoArray = new PlayerInfo[2];
                    save.m_MapInfoArray[i].ResetPlayerInfo();
                }
                // A battle speed of exactly zero is treated as unset and replaced with 0.6.
                if(save.m_MapInfoArray[i].fBattleSpeed == 0.0f){
                    save.m_MapInfoArray[i].fBattleSpeed = 0.6f;
                }
                if(save.m_MapInfoArray[i].UnitMoveArray == null){
                    save.m_MapInfoArray[i].UnitMoveArray = new int[2];
                }
            }
            loadFileStream.Close ();
        }
        return save;
    }
    
    private static void CreateFolder() {
        string fullPath = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData);
        fullPath += "/Tallaria";
        if( !Directory.Exists( fullPath ) ){
            Directory.CreateDirectory( fullPath );
        }
        fullPath = fullPath + "/"+GameSingleton.Instance.m_GameSetting.sAppName;
        if( !Directory.Exists( fullPath ) ){
            Directory.CreateDirectory( fullPath );
        }
    }
    
    public static string UTF8ByteArrayToString (byte[] characters)
    {
        // A default UTF8Encoding replaces invalid byte sequences instead of throwing.
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetString (characters);
    }
    
    public static byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }
}
