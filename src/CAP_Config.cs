/*
 * Holds tunable settings on a scene component: a background-change flag and a serializable table
 * of hit-box offsets and sizes, with defaults given as Vector2 pairs.
 */
using UnityEngine;
using System;

/////////////////////////////////////////////////////////////////////
public class CAP_Config : MonoBehaviour
{
    ////////////////////////////////////////////////////////////////////
    public bool m_bChangeBkg = true;

    ////////////////////////////////////////////////////////////////////
    
    public enum EnemyHitAction
    {
        Watch,
        Show,
        Shoot,
        Hide,
        Count
    }
    
    [Serializable]
    public class EnemyHitInfo
    {
        public Vector2 vOffset;
        public Vector2 vSize;

        public EnemyHitInfo(Vector2 v0, Vector2 v1)
        {
            vOffset	= v0;
            vSize	= v1;
        }
    }

    /// <summary>
    /// Four default entries, matching the four EnemyHitAction values before Count; each pairs an
    /// offset (first vector) with a size (second vector).
    /// </summary>
    public EnemyHitInfo[] m_EnHitInfoArray = new EnemyHitInfo[]
	{
        new EnemyHitInfo(new Vector2(10.0f, 0.0f), new Vector2(60.0f, 60.0f)),
        new EnemyHitInfo(new Vector2(-10.0f, 0.0f), new Vector2(80.0f, 40.0f)),
        new EnemyHitInfo(new Vector2(-10.0f, 0.0f), new Vector2(80.0f, 80.0f)),
        new EnemyHitInfo(new Vector2(-10.0f, 0.0f), new Vector2(80.0f, 20.0f))
	};
}
