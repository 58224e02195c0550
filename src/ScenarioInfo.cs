// One entry of Settings/Scenario: its texts and the map and scenario files it starts from.
public class ScenarioInfo
{
	public string sTitleTxtId;
	public string sDescTxtId;
	public string sMapFile;
	public string sMapPrefab;
	public string sScenarioFile;
}
