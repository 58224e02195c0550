// Kinds of map event, read by name from the events file ("EventType").

public enum MapEventType
{
	Evt_Indian,
	Evt_Mexican,
	Evt_Renfort,
}
