/*
 * Shows an externally loaded splash image for SPLASH_TIME seconds when the game settings enable
 * it, then starts the video player and hides itself; otherwise it hides at once.
 */
using UnityEngine;
using System.Collections;
using Common.Log;

public class SplashScript : MonoBehaviour
{
    public VideoPlayerScript videoPlayer;
    public Sprite BlackSprite;
    public float SPLASH_TIME = 5.0f;
    public float fStartTime = -1;

    // Use this for initialization
    IEnumerator Start()
    {
        if (GameSingleton.Instance.m_GameSetting.bIsSplash)
        {
            if (videoPlayer != null)
            {
                videoPlayer.SetWait();
            }
            Sprite sBkg = this.gameObject.GetComponent<Sprite>();
            sBkg.SetColor(Color.black);
            yield return StartCoroutine(Tools.LoadTextureFromExternal(sBkg, "Splash"));
            // The timer starts only after the texture has loaded, so load time does not count
            // toward SPLASH_TIME.
            this.fStartTime = Time.time;
        }else{
            this.gameObject.SetActiveRecursively(false);
        }
        if (BlackSprite != null)
        {
            BlackSprite.gameObject.SetActiveRecursively(false);
        }
    }

    void Update()
    {
        if (this.fStartTime != -1)
        {
            if (Time.time - this.fStartTime > SPLASH_TIME)
            {
                // Resetting to -1 makes this block run only once.
                this.fStartTime = -1;
                if (videoPlayer != null)
                {
                    videoPlayer.PlayVideo();
                }
                this.gameObject.SetActiveRecursively(false);
            }
        }
    }
}
