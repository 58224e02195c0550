using UnityEngine;

/// <summary>
/// State of one timed unit movement, either a straight line or along a rail between two spline
/// parameters.
/// </summary>
public class MoveInfo{
	
	public bool bIsEnable;			// enable or disable movement during update	
	public Vector2 vStart;			// Start point
	public Vector2 vEnd;			// target point

	public Vector2 vLastPos;		// make it  easy to manage scrools and offset checks
	public float fStartTime ;		// Aniaiation is time driven 
	public float fTotalTime ;		// We need to know when to stop
	
	public int nTargetMapId;		//used for advance battle case	
	
	public int nActualGoldBag;		// Will be used to create the right bag at the end of animation (if we want to change gold on a map each round)
	public int nTotalGoldBag;		// in case there is some left that was not showed
	
	public int nActualMoney;		// money will be taken  down every round so it won't be subtracted a second time
	
	public ARMY_SIDE GoldSide;
	/////////////// advenced  
	public int nDestinationInfoMask;
	public int nRwId;
	
	//-- spline mvmnt
	public bool bIsReverse;
	
	public bool bIsFreemium;
	
	public float fSplineStart;
	public float fSplineEnd;	
	
	public float fPauseTime;

	public void SetStartTime(float fTime){
		
		fStartTime = fTime;
		
	}

	public void InitSplineMove(Vector2 vS,Vector2 vE,float fStart,float fEnd,int nRailId, float fTime,float fTTime){
		
		vStart = vS;
		vEnd = vE;
		
		fSplineStart = fStart;
		fSplineEnd = fEnd;
		
		nRwId = nRailId;
		// A rail run counts as reverse when its start parameter is past its end, e.g. 0.8 to 0.2.
		bIsReverse = fStart > fEnd; 
		
		fStartTime = fTime;
		
		
		
		fTotalTime = fTTime;
		bIsEnable = true;
		vLastPos = vStart;
		
		
		// -1 marks "not paused"; IsInPause compares against this exact value.
		fPauseTime = -1;
		
	}
	
	public void InitMove(Vector2 vS,Vector2 vE, float fTime,float fDuration , int nMapId){	
		
		vStart = vS;
		vEnd = vE;
		fStartTime = fTime;
		fTotalTime = fDuration;
		bIsEnable = true;	
		nTargetMapId = nMapId;
		
		fPauseTime = -1;
		
	}
	
	/// <summary>
	/// Linear position by elapsed time, clamped at the end; e.g. start 10, total 2, time 11 gives
	/// halfway. A zero total time gives a non-finite ratio.
	/// </summary>
	public bool GetPositionInTime(float fTime,ref Vector3 vPos){
		
		/// will return true in the case that we got to the end
		
		 float fRatio = Mathf.Min(1.0f, (fTime - fStartTime )/fTotalTime);
		 vPos = vStart + fRatio * (vEnd - vStart);
		
		return (fRatio >= 1.0f );
		
	}
	
	//-- check pause missions
	public void Pause(){
		fPauseTime = Time.time;
	}
	
	public void Resume(){
		
		float fDeltaPause = Time.time - fPauseTime ;
		
		// Shifts the start forward by the paused span so the movement continues where it stopped
		// instead of jumping.
		fStartTime += fDeltaPause;
		fPauseTime = -1;
	}
	
	public bool IsInPause(){
		
		return !(fPauseTime == -1);
		
	}
}
