using UnityEngine;

// online: the client's input on the campaign map, sent to the host; written with the online play.
public class MapClientListener : MonoBehaviour
{
}
