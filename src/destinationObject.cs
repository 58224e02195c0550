using UnityEngine;

public class destinationObject : MonoBehaviour {
	public NavMeshAgent[] agent;

	// Use this for initialization
	void Start () {

		//send all agents to this object's position
		for (int i = 0; i < agent.Length; i++) {
			agent[i].destination = this.transform.position;
		}

	}
	
	// Update is called once per frame
	void Update () {

			CheckPosition();

	}

	void CheckPosition(){
		for (int i=0; i<agent.Length; i++) {
			agent[i].destination = this.transform.position;
		}
	}
}
